/// <summary>
/// Field kinds that decide VerifyInput checks and required-label styling.
/// </summary>
[System.Serializable]
public enum eFieldType
{
    Normal,
    Required,
    Email,
    RequiredEmail,
    Verify,
    ReadOnly
}
