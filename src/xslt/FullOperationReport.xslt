<?xml version="1.0" encoding="utf-8"?>
<!-- The HTML export of a report: an HTML page of the report XML that PowerSaveReportGenerator
     writes. AuditOnlyReport.xslt imports it and changes only the wording. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:variable name="saved">Energy Saved (kWh)</xsl:variable>
  <xsl:variable name="savings">Savings</xsl:variable>

  <xsl:template match="/report">
    <html>
      <head><title><xsl:value-of select="@title"/></title></head>
      <body>
        <h1><xsl:value-of select="@title"/></h1>
        <table>
          <xsl:for-each select="info/*">
            <tr><th align="left"><xsl:value-of select="local-name()"/></th><td><xsl:value-of select="."/></td></tr>
          </xsl:for-each>
        </table>
        <xsl:apply-templates select="EnergyConsumptionProfiles | CustomPowerPlans | workstations | summary"/>
        <p><xsl:value-of select="noneOfTheWksHasPSInstalled"/></p>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="EnergyConsumptionProfiles">
    <h2>Energy Consumption Profiles</h2>
    <table border="1">
      <tr>
        <th>Name</th><th>Monitor On (W)</th><th>Monitor Standby (W)</th><th>Computer On (W)</th><th>Computer Standby (W)</th>
        <xsl:if test="ECP/energyCost"><th>Energy Cost</th></xsl:if>
        <th>Workstation Count</th><th><xsl:value-of select="$saved"/></th><th><xsl:value-of select="$savings"/></th>
      </tr>
      <xsl:apply-templates select="ECP"/>
    </table>
  </xsl:template>

  <xsl:template match="CustomPowerPlans">
    <h2>Custom Power Plans / Policies</h2>
    <table border="1">
      <tr>
        <th>Name</th><th>Workstation Count</th><th>Average <xsl:value-of select="$savings"/></th>
        <th>Energy Consumed (kWh)</th><th><xsl:value-of select="$saved"/></th><th><xsl:value-of select="$savings"/></th>
      </tr>
      <xsl:apply-templates select="Custom"/>
    </table>
  </xsl:template>

  <xsl:template match="workstations">
    <h2>Workstations</h2>
    <table border="1">
      <tr>
        <xsl:if test="wks/index"><th>#</th></xsl:if>
        <xsl:for-each select="columnHeaders/item">
          <th>
            <xsl:choose>
              <xsl:when test=". = 'wksNameHeader'">Workstation Name</xsl:when>
              <xsl:when test=". = 'wksIpAddress'">IP Address</xsl:when>
              <xsl:when test=". = 'wksMacAddress'">MAC Address</xsl:when>
              <xsl:when test=". = 'consumptionProfileHeader'">Consumption Profile</xsl:when>
              <xsl:when test=". = 'workstationGroupHeader'">Workstation Group</xsl:when>
              <xsl:when test=". = 'powerPlanHeader'">Power Plan</xsl:when>
              <xsl:when test=". = 'policyHeader'">Policy</xsl:when>
              <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
            </xsl:choose>
          </th>
        </xsl:for-each>
        <th>Server Name</th><th>Monitor Standby (days)</th><th>Computer Standby (days)</th><th>Computer Off (days)</th>
        <th><xsl:value-of select="$saved"/></th><th>Energy Consumed (kWh)</th><th><xsl:value-of select="$savings"/></th>
      </tr>
      <xsl:apply-templates select="wks"/>
    </table>
  </xsl:template>

  <xsl:template match="ECP | Custom | wks">
    <tr>
      <xsl:for-each select="*">
        <td><xsl:value-of select="days | self::*[not(days)]"/></td>
      </xsl:for-each>
    </tr>
  </xsl:template>

  <xsl:template match="summary">
    <h2><xsl:value-of select="label"/></h2>
    <table>
      <tr><th align="left"><xsl:value-of select="$savings"/></th><td><xsl:value-of select="price"/></td></tr>
      <tr><th align="left"><xsl:value-of select="$saved"/></th><td><xsl:value-of select="Energy"/></td></tr>
      <tr><th align="left">Energy Consumed (kWh)</th><td><xsl:value-of select="EnergyConsumed"/></td></tr>
      <tr><th align="left">Cost of Energy Consumed</th><td><xsl:value-of select="totalCostOfEnergyConsumed"/></td></tr>
    </table>
    <p><xsl:value-of select="containsWksInfoOnlyIfPSInstalled"/></p>
  </xsl:template>
</xsl:stylesheet>
