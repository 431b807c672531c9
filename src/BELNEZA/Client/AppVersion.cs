/*
 * Holds the client version string and the default production server, taken from
 * ClientManager.Servers.
 */
namespace BELNEZA.Client
{

    public class AppVersion
    {

        public static string APP_VERSION = "v1.2.0";

        public static string DEFAULT_PROD_SERVER = ClientManager.Servers.PRODUCTION_GREEN;
    }
}
