/*
 * Gives T one lazily found instance. The first access looks for an existing T in the scene; if
 * there is none, it creates a GameObject named "Singleton T" holding one.
 */
using UnityEngine;

public class Singleton<T>: MonoBehaviour where T : MonoBehaviour {

   static T _instance; 

   public static T instance {
      get {
         if (_instance == null) {
            _instance = FindObjectOfType<T>();
 
            if (_instance == null) {
               GameObject singleton = new GameObject();
               _instance = singleton.AddComponent<T>();
               singleton.name = "Singleton " +  typeof(T).ToString();
            }
         }
         return _instance;

      }
   }  
}
