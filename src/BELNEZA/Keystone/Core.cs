/*
 * Sets up the persistent service object: on Awake it keeps this GameObject across scene loads,
 * attaches the manager components and registers the ones that serve interfaces with
 * ServiceLocator, ClientManager under three of them.
 */
using BELNEZA.Client;
using BELNEZA.Keystone.Services;
using BELNEZA.Telemetry;
using UnityEngine;

namespace BELNEZA.Keystone
{
    public class Core : UnityEngine.MonoBehaviour
    {
        void Awake()
        {
			DontDestroyOnLoad(gameObject);
			// On an active object AddComponent runs Awake at once, so AssetManager.Instance is set
			// from here on.
			gameObject.AddComponent<AssetManager>();
			gameObject.AddComponent<AuthenticateAndroid>();
            ClientManager userStatProv = gameObject.AddComponent<ClientManager>();
            ServiceLocator.Register<IUserStatProvider>(userStatProv);
            ServiceLocator.Register<IUserProvider>(userStatProv);
            ServiceLocator.Register<ITimeProvider>(userStatProv);

            GamedataManager gamedataMan = gameObject.AddComponent<GamedataManager>();
            ServiceLocator.Register<IGamedataProvider>(gamedataMan);
            
            gameObject.AddComponent<TelemetryManager>();
			gameObject.AddComponent<PerformanceStats>();
			gameObject.AddComponent<MainThreadManager>();

            LocalizationManager locMan = gameObject.AddComponent<LocalizationManager>();
            ServiceLocator.Register<ILocalizationProvider>(locMan);
        }
    }
}
