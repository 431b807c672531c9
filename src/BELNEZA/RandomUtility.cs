using System;

namespace BELNEZA
{
    public static class RandomUtility
    {
        public static int Seed;

#if UNITY_STANDALONE || UNITY_IPHONE || UNITY_ANDROID
        public static System.Random _rand;
#else
        public static Random _rand;
#endif

        //For Gameplay
        public static float RandRange_Deterministic(float min, float max)
        {
            if (_rand == null)
            {
                return UnityEngine.Random.Range(min, max);
            }
            else
            {
                float range = max - min;
                float result = min + (range * (float)_rand.NextDouble());

                return result;
            }
        }

        public static int RandRange_Deterministic(int min, int max)
        {
            if (_rand == null)
            {
                return UnityEngine.Random.Range(min, max);
            }
            else
            {
                int result = _rand.Next(min, max);
                return result;
            }
        }

        public static float Rand_Deterministic()
        {
            if (_rand == null)
            {
                return UnityEngine.Random.value;
            }
            else
            {
                float result = (float)_rand.NextDouble();
                return result;
            }
        }

        public static void SetSeed(int seed)
        {
            Seed = seed;
            _rand = new Random(seed);
        }
    }
}
