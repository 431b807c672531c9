/*
 * Named status codes for token expiry, maintenance, forced update, forced logout, conflict and
 * forbidden; they are static but neither const nor readonly, so any code can reassign them.
 */
using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BELNEZA;
using UnityEngine;

public class ClientErrorCodes
{
	public static int TOKEN_EXPIRE_STATUS_CODE = 420;
	public static int STATUS_MAINTENANCE_MODE = 430;
	public static int STATUS_FORCE_UPDATE = 440;
	public static int INVALID_SESSION_FORCE_LOGOUT = 450;
	public static int CONFLICT = 409;
	public static int FORBIDDEN = 403;
}
