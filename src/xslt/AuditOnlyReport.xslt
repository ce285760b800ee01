<?xml version="1.0" encoding="utf-8"?>
<!-- The HTML export of an audit-only report: the full-operation page with the potential wording. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="FullOperationReport.xslt"/>
  <xsl:variable name="saved">Potential Energy Savings (kWh)</xsl:variable>
  <xsl:variable name="savings">Potential Savings</xsl:variable>
</xsl:stylesheet>
