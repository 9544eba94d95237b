/// <summary>
/// Which window OnGUI draws; coroutines switch it during requests.
/// </summary>
[System.Serializable]
public enum eWindowMode
{
    Choice,
    Login,
    Create,
    Details,
    Waiting
}
