/*
 * Starts the client connection and records progress lines. Login stores an optional title
 * callback, logs a localized first step and calls Connect, after which AppendLog sends each line
 * to both the log buffer and that callback.
 */
using UnityEngine;
using BELNEZA.Client;

public class LoginManager : ClientListener
{
    public delegate void UpdateTitleText(string text);

    private static LoginManager _instance;

    public bool loggedin = false;
    private string _log = "";

    /// <summary>
    /// Set on each Login call; a null value means progress lines are only logged.
    /// </summary>
    protected UpdateTitleText _titleTextCallback = null;

    public static LoginManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public override void Awake()
    {
        _instance = this;
        base.Awake();
    }

    void Start()
    {
        
    }

    public void Login(UpdateTitleText func = null)
    {
        _titleTextCallback = func;
        AppendLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_11"));
        ClientManager.Instance.Connect();
    }

    public void AppendLog(string line)
    {
        if (_log != null)
        {
            _log += "\n" + line;
        }
        if (_titleTextCallback != null)
        {
            _titleTextCallback(line);
        }
    }

    /// <summary>
    /// Runs on every GUI event, so once the client reports ready the log buffer is cleared again on
    /// each pass.
    /// </summary>
    public void OnGUI()
    {
        if (ClientManager.Instance && ClientManager.Instance.IsClientReady)
        {
            _log = "";
        }
    }
}
