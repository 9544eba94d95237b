/*
 * Lets a player edit stored account details with Unity's immediate-mode GUI in two steps. The
 * login form posts the credentials with intent 0 to updateacct.php, and the pipe-separated reply
 * fills Info in order for the details form. Submitting that form runs VerifyInput, then posts the
 * credentials again with intent 1 and every named field, trimmed. _mode picks the window OnGUI
 * draws, with a waiting window while a request is pending, and a network failure sets code 5.
 * Cancel on the login form, or a successful update, destroys the whole GameObject.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
[System.Serializable]
public class AccountUpdate : MonoBehaviour
{
    public GUISkin Skin;
    public GUIStyle RequiredText;
    public string website = "http://localhost";
    public Texture ImgLogin;
    public Texture ImgNew;
    public Rect LoginArea = new Rect(0, 0, 400, 400);
    public Rect DetailsArea = new Rect(0, 0, 400, 400);
    public Rect WaitingArea = new Rect(0, 0, 150, 60);
    public string[] ErrorMessages;

    public twoStrings[] Info;

    private int errorCode;
    /// <summary>
    /// Starts on the login window; the details window is reachable only after a successful fetch.
    /// </summary>
    private eWindowMode _mode = eWindowMode.Login;

    private string username = string.Empty;
    private string password = string.Empty;
    private string formText = string.Empty;
    private string inputError;

    /// <summary>
    /// Same layout as the account code's sign-in window, but Accept fetches the stored details
    /// instead of signing in.
    /// </summary>
    public virtual void DrawWindowLogin(int windowID)
    {
        var txtWidth = LoginArea.width - 195;
        var btnWidth = (LoginArea.width - 45) / 2;

        GUI.Label(new Rect(15, 35, 150, 30), "Username");
        GUI.Label(new Rect(15, 75, 150, 30), "Password");
        if (errorCode > 0)
            GUI.Label(new Rect(15, 185, LoginArea.width - 30, 50), ErrorMessages[errorCode]);

        username = GUI.TextField(new Rect(180, 35, txtWidth, 30), username);
        password = GUI.PasswordField(new Rect(180, 75, txtWidth, 30), password, '*');

        if (GUI.Button(new Rect(15, 115, btnWidth, 50), "Accept"))
            StartCoroutine(GetAccountDetails());
        // Destroying the GameObject removes this whole screen rather than returning to an earlier
        // window.
        if (GUI.Button(new Rect(btnWidth + 30, 115, btnWidth, 50), "Cancel"))
            Destroy(gameObject);
    }

    /// <summary>
    /// Sends the same credentials as the fetch with intent 1, so the server can tell a save from a
    /// lookup.
    /// </summary>
    public virtual System.Collections.IEnumerator UpdateDetails()
    {
        _mode = eWindowMode.Waiting;

        var form = new WWWForm();
        form.AddField("username", username);
        form.AddField("passw", password);
        form.AddField("intent", "1");
        foreach (var t in Info)
            if (t._field != string.Empty)
                form.AddField(t._field.Trim(), t._value.Trim());

        var _web = new WWW(website + "/updateacct.php", form);
        yield return _web;

        if (_web.error != null)
        {
            _web.Dispose();
            // On network failure the form stays open with its values intact, so the player can
            // retry.
            errorCode = 5;
            _mode = eWindowMode.Details;
            yield break;
        }

        formText = _web.text;
        _web.Dispose();
        Debug.Log(formText);
        errorCode = int.Parse(formText);
        // Any nonzero code keeps the details window open and shows ErrorMessages at that index.
        if (errorCode != 0)
        {
            _mode = eWindowMode.Details;
            yield break;
        }

        // Unity destroys the object at the end of the frame, so the reset lines below still run.
        Destroy(gameObject);
        errorCode = 0;
        _mode = eWindowMode.Login;
    }

    /// <summary>
    /// Same rules as the account code's check: no character from the bad set, exactly one @ that is
    /// not first, and a last dot more than one character past it.
    /// </summary>
    public virtual bool IsValidEmailFormat(string s)
    {
        const string badchars = " ,?,|,&,%,!,<,>";

        var split = badchars.Split(',');
        s = s.Trim();
        var at = s.IndexOf("@");
        var lastat = s.LastIndexOf("@");
        var dot = s.LastIndexOf(".");

        var rc = true;

        // Checks that we don't have any "bad" characters in the email address
        foreach (var t in split)
            if (s.IndexOf(t) >= 0)
                rc = false;

        // Checks we have an "@" inside the email
        if (rc) rc = at > 0;

        // Checks that we have only one "@"
        if (rc) rc = at == lastat;

        // Check we have a valid email domain
        if (rc) rc = dot > (at + 1);

        return rc;
    }

    /// <summary>
    /// First failing entry wins and leaves its message in inputError; a full pass clears the
    /// message.
    /// </summary>
    public virtual bool VerifyInput()
    {
        foreach (var t in Info)
        {
            switch (t._fieldType)
            {
                case eFieldType.Required:
                    if (t._value == string.Empty)
                    {
                        inputError = "Field " + t._label + " is required...";
                        return false;
                    }
                    break;
                case eFieldType.RequiredEmail:
                    if (t._value == string.Empty)
                    {
                        inputError = "Field " + t._label + " is required...";
                        return false;
                    }
                    else
                    {
                        if (!IsValidEmailFormat(t._value))
                        {
                            inputError = "Invalid email address for field " + t._label;
                            return false;
                        }
                    }
                    break;
                case eFieldType.Email:
                {
                    if (t._value != string.Empty && !IsValidEmailFormat(t._value))
                    {
                        inputError = "Invalid email address for field " + t._label;
                        return false;
                    }
                }
                    break;
                case eFieldType.Verify:
                {
                    if (t._verify >= 0)
                        if (t._value != Info[t._verify]._value)
                        {
                            inputError = t._label + " does not match field " + Info[t._verify]._label;
                            return false;
                        }
                }
                    break;
            }
        }

        inputError = string.Empty;
        return true;
    }

    /// <summary>
    /// Credentials are trimmed here before posting.
    /// </summary>
    public virtual System.Collections.IEnumerator GetAccountDetails()
    {
        _mode = eWindowMode.Waiting;

        var form = new WWWForm();
        form.AddField("username", username.Trim());
        form.AddField("passw", password.Trim());
        form.AddField("intent", 0);

        var _web = new WWW(website + "/updateacct.php", form);
        yield return _web;

        if (_web.error != null)
        {
            _web.Dispose();
            errorCode = 5;
            _mode = eWindowMode.Login;
        }
        else
        {
            formText = _web.text;
            _web.Dispose();
            Debug.Log("Return string when obtaining personal details: " + formText);
            // A reply of exactly "2" is treated as a failed login; any other reply is taken as the
            // account details.
            if (formText == "2")
            {
                errorCode = 2; // Invalid username / password combination
                _mode = eWindowMode.Login;
            }
            else
            {
                // Each pipe segment fills the Info entry at the same index, e.g. "A|B" sets
                // Info[0] to "A" and Info[1] to "B", so Info needs at least as many entries as
                // segments.
                var split = formText.Split('|');
                for (var t = 0; t < split.Length; t++)
                    Info[t]._value = split[t].Trim();
                errorCode = 0;
                _mode = eWindowMode.Details;
            }
        }
    }

    public virtual void DrawWindowDetails(int windowID)
    {
        // Same two-entries-per-row grid as the creation form, but inputs here have no length
        // limit.
        var widthOfLabel = (DetailsArea.width - 75) / 4;
        float x1 = 15;
        var x2 = x1 + 15 + widthOfLabel;
        var x3 = x2 + 15 + widthOfLabel;
        var x4 = x3 + 15 + widthOfLabel;
        var alternate = 1;
        var rect = new Rect(15, -30, DetailsArea.width - 30, 30) {width = widthOfLabel};

        for (var t = 0; t < Info.Length; t++)
        {
            alternate = alternate == 1 ? 0 : 1;
            if (alternate == 0)
                rect.y += 45;

            rect.x = alternate != 0 ? x3 : x1;
            if (Info[t]._fieldType == eFieldType.Required || Info[t]._fieldType == eFieldType.RequiredEmail)
                GUI.Label(rect, Info[t]._label, RequiredText);
            else
                GUI.Label(rect, Info[t]._label);

            rect.x = alternate != 0 ? x4 : x2;
            if (Info[t]._passwordChar != string.Empty)
                Info[t]._value = GUI.PasswordField(rect, Info[t]._value, Info[t]._passwordChar[0]);
            else
                Info[t]._value = GUI.TextField(rect, Info[t]._value);
        }

        rect.y += 45;
        widthOfLabel = (DetailsArea.width - 45) / 2;
        // Validation runs only on a click, and the update starts only if it passes.
        if (GUI.Button(new Rect(15, rect.y, widthOfLabel, 50), "Update account...") && VerifyInput())
            StartCoroutine(UpdateDetails());
        if (GUI.Button(new Rect(widthOfLabel + 30, rect.y, widthOfLabel, 50), "Cancel..."))
        {
            errorCode = 0;
            // Cancel returns to the login window and clears any shown error code.
            _mode = eWindowMode.Login;
        }

        rect.x = 15;
        rect.y += 55;
        rect.width = DetailsArea.width - 30;
        if (errorCode > 0)
            GUI.Label(rect, ErrorMessages[errorCode]);
        else
            GUI.Label(rect, inputError);
    }

    public virtual void DrawWindowWaiting(int windowID)
    {
    }

    /// <summary>
    /// Centers each of the three windows on the screen once at startup.
    /// </summary>
    public virtual void Start()
    {
        LoginArea.x = (Screen.width - LoginArea.width) / 2;
        DetailsArea.x = (Screen.width - DetailsArea.width) / 2;
        WaitingArea.x = (Screen.width - WaitingArea.width) / 2;

        LoginArea.y = (Screen.height - LoginArea.height) / 2;
        DetailsArea.y = (Screen.height - DetailsArea.height) / 2;
        WaitingArea.y = (Screen.height - WaitingArea.height) / 2;
    }

    /// <summary>
    /// The skin is applied each frame before the current mode's window is drawn.
    /// </summary>
    public virtual void OnGUI()
    {
        GUI.skin = Skin;

        switch (_mode)
        {
            case eWindowMode.Login:
                GUI.Window(0, LoginArea, DrawWindowLogin, "Login to your account...");
                break;
            case eWindowMode.Details:
                GUI.Window(0, DetailsArea, DrawWindowDetails, "Update account details...");
                break;
            case eWindowMode.Waiting:
                GUI.Window(0, WaitingArea, DrawWindowWaiting, "Please wait...");
                break;
        }
    }
}
