-- Tables of the Code Enforcement inspection-assignment components.
-- Case type categories form a tree under the root category 1.
CREATE TABLE IF NOT EXISTS CaseTypeCategory (
	CaseTypeCategoryKey INTEGER PRIMARY KEY,
	CategoryName TEXT NOT NULL,
	ParentCategory INTEGER NOT NULL
);

CREATE TABLE IF NOT EXISTS CaseType (
	CaseTypeKey INTEGER PRIMARY KEY,
	CaseType TEXT NOT NULL,
	Description TEXT NOT NULL DEFAULT '',
	CaseTypeCategory INTEGER NOT NULL
);

-- The inspection types of a case type.
CREATE TABLE IF NOT EXISTS InspectionType (
	CaseInspTypeKey INTEGER PRIMARY KEY,
	CaseType INTEGER NOT NULL,
	Code TEXT NOT NULL,
	Description TEXT NOT NULL DEFAULT ''
);

-- Dates are yyyy-MM-dd; NULL is open-ended.
CREATE TABLE IF NOT EXISTS CaseAssignmentGroup (
	AssignmentGroupKey INTEGER PRIMARY KEY,
	AssignmentGroup TEXT NOT NULL UNIQUE,
	ObjectModel TEXT NOT NULL DEFAULT '',
	Properties TEXT NOT NULL DEFAULT '',
	EffectiveDate TEXT,
	ExpireDate TEXT
);

CREATE TABLE IF NOT EXISTS CaseAssignment (
	AssignmentKey INTEGER PRIMARY KEY,
	CaseType INTEGER NOT NULL,
	CaseInspTypeKey INTEGER NOT NULL,
	AssignmentGroupKey INTEGER NOT NULL,
	Inspector TEXT NOT NULL,
	AssignmentArea TEXT NOT NULL
);
