/*
 * Keeps one lazily created, process-wide map from a type to a single provider object. Callers use
 * Register, Get, IsRegistered and Unregister, all keyed by the generic type argument.
 */
using System;
using System.Collections.Generic;

namespace BELNEZA.Keystone.Services
{
	public class ServiceLocator
	{
		private static ServiceLocator _serviceLocator = null;

		private Dictionary<Type, object> _serviceProviders = new Dictionary<Type, object>();

		public ServiceLocator(){}
	
		/// <summary>
		/// The instance is created on first use, with no locking.
		/// </summary>
		private static ServiceLocator Instance { get { if ( _serviceLocator == null ) { _serviceLocator = new ServiceLocator();} return _serviceLocator; }}
	
		public static void Register<T> (T serviceProvider ) where T : class
		{
			if ( Instance._serviceProviders.ContainsKey( typeof( T ) ) == false )
			{
				Instance._serviceProviders.Add( typeof( T ), serviceProvider );
			}
			else
			{
				// an existing registration is kept
			}
		}
	
		public static T Get<T>() where T : class
		{
			if ( Instance._serviceProviders.ContainsKey( typeof( T ) ) )
			{
				// The key is the T given at registration. A provider registered as an interface is
				// found only through that interface, and Get with its concrete class returns null.
				return Instance._serviceProviders[ typeof( T ) ] as T;
			}
			
			return null;
		}
	
		public static void Unregister<T> (T serviceProvider ) where T : class
		{
			if ( Instance._serviceProviders.ContainsKey( typeof( T ) ) == false )
			{
			}
			else
			{
				// With both operands typed as object, == compares references, so only the
				// registered instance removes the entry.
				if( Instance._serviceProviders[ typeof( T ) ] == serviceProvider )
				{
					Instance._serviceProviders.Remove( typeof( T ) );
				}
				else
				{
					// a provider that doesn't match the registered one is ignored
				}
			}
		}

		public static bool IsRegistered<T> () where T : class
		{
			return Instance._serviceProviders.ContainsKey( typeof( T ) );
		}

	}
}
