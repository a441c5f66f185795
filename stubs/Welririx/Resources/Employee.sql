-- Stand-in for the Resources module's employee table (see Employee.cs).
CREATE TABLE IF NOT EXISTS Employee (
	EmployeeID TEXT PRIMARY KEY,
	Name TEXT NOT NULL,
	IsInspector INTEGER NOT NULL DEFAULT 0
);
