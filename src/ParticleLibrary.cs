/*
 * Looks up a prefab by exact GameObject name, skipping empty slots; the first match wins and no
 * match returns null.
 */
using UnityEngine;

public class ParticleLibrary : MonoBehaviour
{
    public GameObject[] ParticleList;

    public GameObject GetParticle(string id)
    {
        for (int n = 0; n < ParticleList.Length; n++)
        {
            if (ParticleList[n] == null || ParticleList[n].name != id)
            {
                continue;
            }

            return ParticleList[n];
        }

        return null;
    }
}
