-- Sample data: stands in for what the workstations' power-save service writes into the reporting
-- database. Dates are relative to the moment this file is loaded, so the last 24 hours, the last
-- 30 days and longer ranges all have rows. Load it after src/App_Data/schema.sql.
-- SchemaVersion 2 reports policies; set it to 1 to report power plans from the same data.

INSERT INTO tbl_Products VALUES ('{93B64489-596E-4822-9C53-C072BECB3085}', 2);

INSERT INTO tbl_CoreServers VALUES (1, 'SRV-LONDON'), (2, 'SRV-LEEDS');

INSERT INTO tbl_PSE_PowerProviders VALUES (1, '£'), (2, '£');

-- Provider 2 prices by time of use: peak, off-peak and weekend.
INSERT INTO tbl_PSE_PowerCosts VALUES (1, 1, 0.12), (2, 2, 0.15), (3, 2, 0.08), (4, 2, 0.05);

INSERT INTO tbl_PSE_EnergyConsumptionProfiles VALUES
    (1, 1, 1, 'Office Desktop', 40, 2, 110, 4),
    (2, 2, 1, 'Engineering Workstation', 60, 3, 250, 8),
    (3, 3, 2, 'Reception PC', 30, 1, 90, 3);

INSERT INTO tbl_PSE_PowerPlans VALUES (1, 'Office Hours'), (2, 'Always Save');

INSERT INTO tbl_PSE_Policy VALUES (1, 'Flat Rate', 1), (2, 'Time Of Use', 2);

-- Day 1 is Sunday. Policy 1: one cost all week from 00:00. Policy 2: on weekdays off-peak from
-- 00:00, peak from 07:00 and off-peak again from 19:00; the weekend rate from 00:00.
INSERT INTO tbl_PSE_WeeklyRecurrencePatterns VALUES
    (1, 1, 0), (2, 2, 0), (3, 3, 0), (4, 4, 0), (5, 5, 0), (6, 6, 0), (7, 7, 0),
    (12, 2, 420), (13, 3, 420), (14, 4, 420), (15, 5, 420), (16, 6, 420),
    (22, 2, 1140), (23, 3, 1140), (24, 4, 1140), (25, 5, 1140), (26, 6, 1140);

INSERT INTO tbl_PSE_Policy_EnergyCostEvents VALUES
    (1, 1, 1), (1, 1, 2), (1, 1, 3), (1, 1, 4), (1, 1, 5), (1, 1, 6), (1, 1, 7),
    (2, 4, 1), (2, 4, 7), (2, 3, 2), (2, 3, 3), (2, 3, 4), (2, 3, 5), (2, 3, 6),
    (2, 2, 12), (2, 2, 13), (2, 2, 14), (2, 2, 15), (2, 2, 16),
    (2, 3, 22), (2, 3, 23), (2, 3, 24), (2, 3, 25), (2, 3, 26);

-- Workstation id, name, server, profile, power plan, policy, provider, days since its first
-- event, its last event code and hours since that event. Workstation 12 was uninstalled
-- (event 1022) 120 days ago.
CREATE TEMP TABLE sample_workstations (Id, Name, ServerId, ECPId, PowerPlanId, PolicyId, ProviderId, FirstDays, LastEvent, LastHours);
INSERT INTO sample_workstations VALUES
    (1, 'WKS-LON-01', 1, 1, 1, 1, 1, 400, 1014, 3),
    (2, 'WKS-LON-02', 1, 1, 1, 1, 1, 400, 1016, 5),
    (3, 'WKS-LON-03', 1, 1, 2, 1, 1, 200, 1011, 2),
    (4, 'WKS-LON-04', 1, 2, 2, 1, 1, 400, 1021, 1),
    (5, 'WKS-LON-05', 1, 2, 1, 1, 1, 90, 1030, 4),
    (6, 'WKS-LON-06', 1, 1, 1, 1, 1, 400, 1016, 30),
    (7, 'WKS-LON-07', 1, 2, 2, 1, 1, 45, 1014, 6),
    (8, 'WKS-LEE-01', 2, 3, 1, 2, 2, 400, 1016, 8),
    (9, 'WKS-LEE-02', 2, 3, 2, 2, 2, 400, 1014, 2),
    (10, 'WKS-LEE-03', 2, 3, 1, 2, 2, 120, 1012, 3),
    (11, 'WKS-LEE-04', 2, 3, 2, 2, 2, 10, 1016, 1),
    (12, 'WKS-LEE-05', 2, 3, 1, 2, 2, 300, 1022, 2880);

INSERT INTO tbl_Workstations
    SELECT Id, Name, printf('{00000000-0000-0000-0000-%012d}', Id), ServerId FROM sample_workstations;
INSERT INTO tbl_MacAddresses SELECT Id, Id, printf('00:1A:2B:3C:4D:%02X', Id) FROM sample_workstations;
INSERT INTO tbl_IpAdapters SELECT Id, '10.0.' || ServerId || '.' || (10 + Id) FROM sample_workstations;
INSERT INTO tbl_PSE_Workstations
    SELECT Id, ECPId, PowerPlanId, ProviderId, PolicyId,
           strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-' || FirstDays || ' days'), LastEvent,
           strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-' || LastHours || ' hours')
    FROM sample_workstations;

-- One row a day from each workstation's first event up to today (or its uninstall): the night
-- (00:00-07:00), lunch (12:00-13:00) and the evening (18:00-23:59), in full (mode 1) and audit
-- (mode 0) operation, and the consumption of the working day (07:00-18:00).
CREATE TEMP TABLE sample_days (DaysAgo);
WITH RECURSIVE n(d) AS (SELECT 0 UNION ALL SELECT d + 1 FROM n WHERE d < 400)
INSERT INTO sample_days SELECT d FROM n;

CREATE TEMP VIEW sample_rows AS
    SELECT W.Id, W.ServerId, strftime('%Y-%m-%d 00:00:00.000', 'now', 'localtime', '-' || D.DaysAgo || ' days') AS SummaryDate,
           W.Id * 0.1 + (D.DaysAgo % 7) * 0.05 AS Share
    FROM sample_workstations W JOIN sample_days D
    ON D.DaysAgo < W.FirstDays AND (W.LastEvent <> 1022 OR D.DaysAgo * 24 >= W.LastHours);

INSERT INTO tbl_PSE_PartialDaySavingsSummaries
    SELECT Id, Mode, CASE ServerId WHEN 1 THEN 1 ELSE 3 END, SummaryDate, 0, 420,
           400, 30, 120, 15, 240, 45, round((0.6 + Share) * (Mode + 1), 3)
    FROM sample_rows, (SELECT 0 AS Mode UNION ALL SELECT 1)
    UNION ALL
    SELECT Id, Mode, CASE ServerId WHEN 1 THEN 1 ELSE 2 END, SummaryDate, 720, 780,
           40, 0, 10, 0, 0, 0, round((0.1 + Share / 4) * (Mode + 1), 3)
    FROM sample_rows, (SELECT 0 AS Mode UNION ALL SELECT 1)
    UNION ALL
    SELECT Id, Mode, CASE ServerId WHEN 1 THEN 1 ELSE 2 END, SummaryDate, 1080, 1439,
           300, 20, 200, 10, 90, 5, round((0.4 + Share) * (Mode + 1), 3)
    FROM sample_rows, (SELECT 0 AS Mode UNION ALL SELECT 1);

INSERT INTO tbl_PSE_PartialDayConsumptionSummaries
    SELECT Id, CASE ServerId WHEN 1 THEN 1 ELSE 2 END, SummaryDate, 420, 1080,
           30, 0, 20, 0, 0, 0, round(1.1 + Share, 3)
    FROM sample_rows;
