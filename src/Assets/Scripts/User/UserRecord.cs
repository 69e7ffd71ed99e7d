/// <summary>
/// One row of user records: a name, monthly and overall values as strings, and an indent flag that
/// defaults to false.
/// </summary>
public struct UserRecord
{
    public string RecordName;
    public string MonthlyValue;
    public string OverallValue;
    public bool Indented;

    public UserRecord(string recordName, string monthlyValue, string overallValue, bool indented = false)
    {
        RecordName = recordName;
        MonthlyValue = monthlyValue;
        OverallValue = overallValue;
        Indented = indented;
    }
}
