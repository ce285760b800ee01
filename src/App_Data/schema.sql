-- The reporting database: the tables and columns that ReportingDatabaseHandler reads, with SQL
-- Server's type names. It holds the columns of both schema versions: version 1 joins power plans
-- (PSW.PowerPlanId, ECP.ECPId, PSW.PowerProviderId), version 2 policies (PSW.PolicyId, ECP.Id,
-- ECP.ServerId). Dates are stored as text in the form 'yyyy-MM-dd HH:mm:ss.fff'.

CREATE TABLE tbl_Products (
    ProductGuid nvarchar(38) PRIMARY KEY,
    SchemaVersion int NOT NULL
);

CREATE TABLE tbl_CoreServers (
    ServerId int PRIMARY KEY,
    ServerName nvarchar(255) NOT NULL
);

CREATE TABLE tbl_Workstations (
    WorkstationId int PRIMARY KEY,
    WorkstationName nvarchar(255) NOT NULL,
    WorkstationGuid nvarchar(38) NOT NULL,
    ServerId int NOT NULL REFERENCES tbl_CoreServers (ServerId)
);

CREATE TABLE tbl_MacAddresses (
    MacAddressId int PRIMARY KEY,
    WorkstationId int NOT NULL REFERENCES tbl_Workstations (WorkstationId),
    MacAddress nvarchar(17) NOT NULL
);

CREATE TABLE tbl_IpAdapters (
    MacAddressId int NOT NULL REFERENCES tbl_MacAddresses (MacAddressId),
    IpAddress nvarchar(45) NOT NULL
);

CREATE TABLE tbl_PSE_PowerProviders (
    PowerProviderId int PRIMARY KEY,
    ISO4217CurrencyCode nvarchar(8) NOT NULL
);

CREATE TABLE tbl_PSE_PowerCosts (
    PowerCostId int PRIMARY KEY,
    PowerProviderId int NOT NULL REFERENCES tbl_PSE_PowerProviders (PowerProviderId),
    CostPerKwHValue real NOT NULL
);

CREATE TABLE tbl_PSE_EnergyConsumptionProfiles (
    Id int PRIMARY KEY,
    ECPId int NOT NULL,
    ServerId int NOT NULL REFERENCES tbl_CoreServers (ServerId),
    ECPName nvarchar(255) NOT NULL,
    MonitorOnWatts int NOT NULL,
    MonitorStandbyWatts int NOT NULL,
    ComputerOnWatts int NOT NULL,
    ComputerStandbyWatts int NOT NULL
);

CREATE TABLE tbl_PSE_PowerPlans (
    PowerPlanId int PRIMARY KEY,
    PowerPlanName nvarchar(255) NOT NULL
);

CREATE TABLE tbl_PSE_Policy (
    Id int PRIMARY KEY,
    Name nvarchar(255) NOT NULL,
    ServerId int NOT NULL REFERENCES tbl_CoreServers (ServerId)
);

CREATE TABLE tbl_PSE_WeeklyRecurrencePatterns (
    WeeklyRecurrencePatternId int PRIMARY KEY,
    DayOfTheWeekId tinyint NOT NULL,
    StartTimeInMinutes smallint NOT NULL
);

CREATE TABLE tbl_PSE_Policy_EnergyCostEvents (
    PolicyId int NOT NULL REFERENCES tbl_PSE_Policy (Id),
    PowerCostId int NOT NULL REFERENCES tbl_PSE_PowerCosts (PowerCostId),
    RecurrencePatternId int NOT NULL REFERENCES tbl_PSE_WeeklyRecurrencePatterns (WeeklyRecurrencePatternId)
);

CREATE TABLE tbl_PSE_Workstations (
    WorkstationId int PRIMARY KEY REFERENCES tbl_Workstations (WorkstationId),
    ECPId int NOT NULL,
    PowerPlanId int NOT NULL,
    PowerProviderId int NOT NULL,
    PolicyId int NOT NULL,
    FirstEventTime datetime NOT NULL,
    LastEvent smallint NOT NULL,
    LastEventTime datetime NOT NULL
);

CREATE TABLE tbl_PSE_PartialDaySavingsSummaries (
    WorkstationId int NOT NULL REFERENCES tbl_Workstations (WorkstationId),
    PowerSaveModeId tinyint NOT NULL,
    PowerCostId int NOT NULL REFERENCES tbl_PSE_PowerCosts (PowerCostId),
    SummaryDate datetime NOT NULL,
    StartMinutes smallint NOT NULL,
    EndMinutes smallint NOT NULL,
    MonitorStandbyTimeMinutes smallint NOT NULL,
    MonitorStandbyTimeSeconds tinyint NOT NULL,
    ComputerStandbyTimeMinutes smallint NOT NULL,
    ComputerStandbyTimeSeconds tinyint NOT NULL,
    ComputerOffTimeMinutes smallint NOT NULL,
    ComputerOffTimeSeconds tinyint NOT NULL,
    PowerSavedKwH real NOT NULL
);

CREATE TABLE tbl_PSE_PartialDayConsumptionSummaries (
    WorkstationId int NOT NULL REFERENCES tbl_Workstations (WorkstationId),
    PowerCostId int NOT NULL REFERENCES tbl_PSE_PowerCosts (PowerCostId),
    SummaryDate datetime NOT NULL,
    StartMinutes smallint NOT NULL,
    EndMinutes smallint NOT NULL,
    MonitorStandbyTimeMinutes smallint NOT NULL,
    MonitorStandbyTimeSeconds tinyint NOT NULL,
    ComputerStandbyTimeMinutes smallint NOT NULL,
    ComputerStandbyTimeSeconds tinyint NOT NULL,
    ComputerOffTimeMinutes smallint NOT NULL,
    ComputerOffTimeSeconds tinyint NOT NULL,
    PowerConsumedKwH real NOT NULL
);
