-- Sample data for the README's example: two categories, three case types, their inspection types,
-- three assignment groups (one expired), four employees (three inspectors) and a few assignments.
INSERT INTO CaseTypeCategory VALUES (2, 'Housing', 1), (3, 'Zoning', 1), (4, 'Signs', 3);
INSERT INTO CaseType VALUES (10, 'HSG', 'Housing Complaint', 2), (11, 'ZON', 'Zoning Violation', 3), (12, 'SGN', 'Illegal Sign', 4);
INSERT INTO InspectionType VALUES (100, 10, 'INIT', 'Initial Inspection'), (101, 10, 'REIN', 'Reinspection'), (102, 11, 'SITE', 'Site Visit');
INSERT INTO CaseAssignmentGroup VALUES (1, 'Default', 'Welririx.CDR.CodeEnforcement.Case', '', NULL, NULL),
	(2, 'District', 'Welririx.CDR.CodeEnforcement.Case', 'Address.City', '2020-01-01', NULL),
	(3, 'Retired', 'Welririx.CDR.CodeEnforcement.Case', '', '2010-01-01', '2015-01-01');
INSERT INTO Employee VALUES ('E100', 'Ann Adams', 1), ('E200', 'Bob Brown', 1), ('E300', 'Cy Clark', 1), ('E900', 'Dee Desk', 0);
INSERT INTO CaseAssignment VALUES (1, 10, 100, 1, 'E100', 'North'), (2, 10, 100, 1, 'E200', 'South'), (3, 10, 101, 2, 'E300', 'East');
