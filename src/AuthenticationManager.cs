/*
 * Base component for sign-in. Subclasses change the state readable through AuthState by calling
 * SetAuthenticationState. The static Instance points at the most recently awakened manager and is
 * cleared when that object is destroyed.
 */
using UnityEngine;
using System;

public class AuthenticationManager : MonoBehaviour {

	public enum AuthenticationState { UNKNOWN, AUTHENTICATING, AUTHENTICATION_COMPLETE }
	private AuthenticationState _authState = AuthenticationState.UNKNOWN;
    public bool initialized = false;

    public AuthenticationState AuthState {
		get { return _authState; }
	}

    private static AuthenticationManager _this;
    public static AuthenticationManager Instance {
        get {
            return _this;
        }
    }

	void Awake() {
		_this = this;
	}

    /// <summary>
    /// Fallback that reports failure at once. Subclasses override it.
    /// </summary>
    public virtual void Authenticate(Action<bool> callback, bool force = false) {
		callback(false);
	}

	protected void SetAuthenticationState(AuthenticationState at) {
		_authState = at;
	}

	void OnDestroy() {
		_this = null;
	}
}
