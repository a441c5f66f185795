<%@ Control Inherits="Welririx.CDR.CodeEnforcement.InspectionAssignmentBlank" %>
Select an assignment group to see its assignments.
