/*
 * Static helpers for gameplay: level-based stat growth curves and integer percent math tuned by
 * constants read from game data, coroutine waits and delays, icon loading for the UI, and vector
 * math for movement. Growth methods read tunables through ParseConstant, which falls back to a
 * default when a constant is absent, so the formulas still run without data. Delay and
 * WaitUntilNear start their coroutines on a caller-supplied MonoBehaviour or, if that is null, on
 * the shared proxy object. Initialize therefore has to run before any call that passes null.
 */
using UnityEngine;
using Hail;
using Hail.UI;
using System;
using System.Collections.Generic;
using BELNEZA;
using BELNEZA.Client;


namespace OZ
{
	public static class GameplayUtility
	{
		/// <summary>
		/// Host object for coroutines started without a caller MonoBehaviour; Initialize creates it
		/// once and it outlives scene loads.
		/// </summary>
		public static GameObject GameplayUtilProxy;
		public static GameplayUtilityMonobehaviour GameplayUtilProxyMonobehaviiour;

		public static void Initialize()
		{
			if (GameplayUtilProxy == null)
			{
				GameplayUtilProxy = new GameObject();
				GameplayUtilProxyMonobehaviiour = GameplayUtilProxy.AddComponent<GameplayUtilityMonobehaviour>();
				GameplayUtilProxy.name = "GameplayUtilProxy";
				// Keeping the proxy across scene loads stops a scene change from destroying it and
				// ending the coroutines running on it.
				GameObject.DontDestroyOnLoad(GameplayUtilProxy);
			}
		}

		public static void DrawGUI()
		{
		}

		public static float RoundToDecimalPlaces(float value, int decimalPlaces)
		{
			// Scales, rounds to an integer and scales back; for example, 1.23456 with 3 places
			// gives 1234.56, which rounds to 1235 and then becomes 1.235.
			return Mathf.Round(value * Mathf.Pow(10f, (float)decimalPlaces))/Mathf.Pow(10f, (float)decimalPlaces);
		}

		/// <summary>
		/// One enemy gives 200, two give 125, and any other count, including zero or a negative
		/// value, gives 100.
		/// </summary>
		public static int GetAdaptiveMultiplier(int enemyCount)
		{
			switch (enemyCount)
			{
			case 1:
				return 200;
			case 2:
				return 125;
			default:
				return 100;
			}
		}

		/// <summary>
		/// ADJACENT and ADJACENT_ALL share one constant, and so do TRIPLE and AOE; a target type
		/// with no case returns 0.
		/// </summary>
		private static int GetAbilityTargetFactor(GameplayCommon.TargetTypes ttype)
		{
			switch (ttype)
			{
				case GameplayCommon.TargetTypes.SINGLE:
					return ParseConstant("mt_abl_single", 100);
				case GameplayCommon.TargetTypes.DOUBLE:
					return ParseConstant("mt_abl_double", 100);
				case GameplayCommon.TargetTypes.ADJACENT:
				case GameplayCommon.TargetTypes.ADJACENT_ALL:
					return ParseConstant("mt_abl_adjacent", 100);
				case GameplayCommon.TargetTypes.RANDOM:
					return ParseConstant("mt_abl_random", 100);
				case GameplayCommon.TargetTypes.TRIPLE:
				case GameplayCommon.TargetTypes.AOE:
					return ParseConstant("mt_abl_triple", 100);
			}
			return 0;
		}
        private static int GetActorAttackFactor(int sourceAttribute)
        {
            int pow = ParseConstant("bat_stat_pow", 20);
			int constant = ParseConstant("bat_atk_const", 100);

            // Moves the attribute toward the constant by pow percent; for example, attribute 150
            // with constant 100 and pow 20 gives 100 + 50*20/100 = 110, and attribute 0 gives 80;
            // the clamp keeps the result from going negative.
            return Mathf.Clamp(constant + IntPercentMod(sourceAttribute - constant, pow), 0, int.MaxValue);
        }
        /// <summary>
        /// ENEMY and FTE use the two-segment enemy curve and COMPANION uses a cap based on rarity;
        /// every other class uses the character curve.
        /// </summary>
        public static int CalculateActorStatGrowth(GameplayCommon.ClassTypes ctype, int baseStat, int maxStat, int level, int rarity)
        {
            switch (ctype)
            {
                case GameplayCommon.ClassTypes.ENEMY:
                case GameplayCommon.ClassTypes.FTE:
                    return CalculateEnemyStatGrowth(baseStat, maxStat, level);
                case GameplayCommon.ClassTypes.COMPANION:
                    return CalculateCompanionStatGrowth(baseStat, maxStat, rarity, level);
            }
            return CalculateCharacterStatGrowth(baseStat, maxStat, level);
        }
		public static int CalculateCharacterStatGrowth(int baseStat, int maxStat, int level)
        {
			int max_level = ParseConstant("grow_lvl_cap", 60);
			// These early returns are checked before the clamp; a level above the cap is clamped
			// to it, so progress becomes 1 and the result is still maxStat.
			if (level == 1)
			{
				return baseStat;
			}
			else if (max_level == level)
			{
				return maxStat;
			}

            float pow = IntPercentToFloat(ParseConstant("grow_chr_pow", 120));
			level = Mathf.Clamp(level, 1, max_level);
			float progress = RoundToDecimalPlaces((float)(level - 1) / (float)(max_level - 1), 3);
			float multiplier = RoundToDecimalPlaces(Mathf.Pow(progress, pow), 3);
			// Example with base 100, max 1000, cap 60, pow 1.2 at level 31: progress 30/59 rounds
			// to 0.508, 0.508^1.2 rounds to 0.444, and 100 + 900*0.444 = 499.6 is truncated by the
			// int cast to 499.
			int delta = (int)RoundToDecimalPlaces(baseStat + ((maxStat - baseStat) * multiplier), 3);

			return Mathf.Clamp(delta, baseStat, maxStat);
		}
        public static int CalculateCompanionStatGrowth(int baseStat, int maxStat, int rarity, int level)
        {
            
			// The cap comes from the companion level table for this rarity, not from grow_lvl_cap;
			// the curve after it is the same as the character curve.
			int max_level = GamedataManager.Instance.Gamedata.CompanionLevelRequirements.MaxLevelForRarity(rarity);
			if (level == 1)
			{
				return baseStat;
			}
			else if (max_level == level)
			{
				return maxStat;
			}

            float pow = IntPercentToFloat(ParseConstant("grow_chr_pow", 120));
			level = Mathf.Clamp(level, 1, max_level);
			float progress = RoundToDecimalPlaces((float)(level - 1) / (float)(max_level - 1), 3);
			float multiplier = RoundToDecimalPlaces(Mathf.Pow(progress, pow), 3);
			int delta = (int)RoundToDecimalPlaces(baseStat + ((maxStat - baseStat) * multiplier), 3);
			return Mathf.Clamp(delta, baseStat, maxStat);
		}
        public static int CalculateEnemyStatGrowth(int baseStat, int maxStat, int level)
        {
			int max_level = ParseConstant("grow_lvl_cap", 60); 
			if (level == 1)
			{
				return baseStat;
			}
			else if (max_level == level)
			{
				return maxStat;
			}
			
			
            float chr_pow = IntPercentToFloat(ParseConstant("grow_chr_pow", 120));
            float enemy_pow = IntPercentToFloat(ParseConstant("grow_ene_pow", 140));
			int ene_cur = ParseConstant("grow_ene_cur", 40);
            int ene_mod = ParseConstant("grow_ene_mod", 25);

			// Splits growth at level ene_cur: one part ramps over levels 1..ene_cur and the other
			// ramps over the levels after ene_cur up to the cap.
			int enemy_level = Mathf.Clamp(level, 1, ene_cur);
			int chara_level = Mathf.Clamp(level - ene_cur, 0, max_level - ene_cur);

			// ene_mod percent of the range goes to the early segment and the rest to the late one;
			// for example, range 900 with ene_mod 25 gives 225 and 675.
			int chara_max = IntPercentMod((maxStat - baseStat), ene_mod);
			int enemy_max = (maxStat - baseStat) - chara_max;

			int chara_min = (int)(RoundToDecimalPlaces(Mathf.Pow(RoundToDecimalPlaces((float)(enemy_level - 1) / (float)(ene_cur - 1), 3), chr_pow), 3) * chara_max);
			int enemy_min = (int)(RoundToDecimalPlaces(Mathf.Pow(RoundToDecimalPlaces((float)(chara_level) / (float)(max_level - ene_cur), 3), enemy_pow), 3) * enemy_max);
			// With base 100, max 1000 and the default constants at level 50, the first part is
			// full (225), the second is (10/20)^1.4 ≈ 0.379 of 675 = 255, and the total is 580.
			return Mathf.Clamp(baseStat + chara_min + enemy_min, baseStat, maxStat);
        }

		public static float IntPercentToFloat(int pow)
		{
			// Turns a percent stored as an int into a factor, for example 120 to 1.2.
			return RoundToDecimalPlaces(((float)pow)/100, 3);
		}
		public static int IntSign(int a)
		{
			if (a > 0)
			{
				return 1;
			}
			if (a < 0)
			{
				return -1;
			}
			return 0;
		}
		public static int IntPercentMod(int a, int percent)
		{
			// Integer division truncates toward zero, for example (-7, 50) gives -350/100 = -3; a
			// large a times percent can overflow int.
			return a * percent / 100;
		}

        public static int IntPercentDivision(int a, int denom)
        {
            // For example, (50, 200) gives 25; a denom of 0 throws DivideByZeroException.
            return a * 100 / denom;
        }

        public static int CalculateEnemyAbilityMight(int level, int rarity)
        {
            int mt = 0;
            // Rarities 2 to 5 each read their own minimum, and every other rarity uses the common
            // minimum.
            switch (rarity)
            {
                case 2:
                    mt = ParseConstant("enemy_abl_unc_min", 125);
                    break;
                case 3:
                    mt = ParseConstant("enemy_abl_rar_min", 150);
                    break;
                case 4:
                    mt = ParseConstant("enemy_abl_epi_min", 200);
                    break;
                case 5:
                    mt = ParseConstant("enemy_abl_leg_min", 300);
                    break;
                default:
                    mt = ParseConstant("enemy_abl_com_min", 100);
                    break;
            }
            return mt;
        }
        // UI Materials
        public static GameObject CreatePropertyIcon(string family, Transform parent)
        {
			// The Replace removes the "UI_Bundle/" prefix, so the path is "PropertyIcons/" plus
			// family; if both this and the placeholder fail to load, null is returned.
			GameObject property = UIPrefabsManager.Load("UI_Bundle/PropertyIcons/".Replace("UI_Bundle/", string.Empty) + family, false, true, false, false);
            if (property != null)
            {
                property.transform.SetParent(parent, false);
                // Placing the icon as the first sibling draws it behind the parent's other
                // children in the UI.
                property.transform.SetAsFirstSibling();
            }
            else
            {
                //load placeholder prefab
                property = UIPrefabsManager.Load("UI_Bundle/PropertyIcons/".Replace("UI_Bundle/", string.Empty) + "placeholder", false, true, false, false);
                if (property != null)
                {
                    property.transform.SetParent(parent, false);
                    property.transform.SetAsFirstSibling();
                }
            }
            return property;
        }

        public static void WaitUntilNear(MonoBehaviour b, GameObject source, GameObject target, float threshold, Action callback)
        {
            if (b == null)
            {
                // With a null b, GameplayUtilProxy must already exist from Initialize; otherwise
                // this call throws NullReferenceException.
                b = GameplayUtilProxy.GetComponent<GameplayUtilityMonobehaviour>();
            }
            b.StartCoroutine(WaitUntilNearRoutine(source, target, threshold, callback));
        }
        /// <summary>
        /// Checks the distance each frame and calls callback once when it falls within threshold or
        /// when either object becomes null or destroyed; if they start in range, the callback runs
        /// before StartCoroutine returns.
        /// </summary>
        public static System.Collections.IEnumerator WaitUntilNearRoutine(GameObject source, GameObject target, float threshold, Action callback)
		{
			if (source == null || target == null)
			{
				if (callback != null)
					callback();
				yield break;
			}
			float dist = (target.transform.position - source.transform.position).magnitude;
			while (dist > threshold)
			{
				yield return null;
				if (source == null || target == null)
				{
					break;
				}
				dist = (target.transform.position - source.transform.position).magnitude;
			}
			if (callback != null)
				callback();
			yield break;
		}
        public static UnityEngine.Coroutine Delay(MonoBehaviour b, float delay, Action callback)
        {
            if (b == null)
            {
                b = GameplayUtilProxy.GetComponent<GameplayUtilityMonobehaviour>();
            }
            // The returned Coroutine lets the caller stop the wait; a stopped wait never runs its
            // callback.
            return b.StartCoroutine(DelayRoutine(delay, callback));
        }
		public static System.Collections.IEnumerator DelayRoutine(float delay, Action callback)
		{
			// WaitForSeconds counts scaled game time, so a paused time scale also holds back the
			// callback.
			yield return new WaitForSeconds(delay);
			if (callback != null)
				callback();
			yield break;
		}
        /// <summary>
        /// Takes a WaitForSeconds the caller already built, so the same instance can be reused for
        /// many delays.
        /// </summary>
        public static UnityEngine.Coroutine Delay(MonoBehaviour b, UnityEngine.WaitForSeconds wait, Action callback)
        {
            if (b == null)
            {
                b = GameplayUtilProxy.GetComponent<GameplayUtilityMonobehaviour>();
            }
            return b.StartCoroutine(DelayRoutine(wait, callback));
        }
		public static System.Collections.IEnumerator DelayRoutine(WaitForSeconds wait, Action callback)
		{
			yield return wait;
			if (callback != null)
				callback();
			yield break;
		}
		/// <summary>
		/// An index of -1 is treated as 0, and an index past the end uses the last element; for
		/// example, with [a,b,c], 5 gives c; a null or empty list returns value unchanged.
		/// </summary>
		public static T ValueFromListByIndex<T>(int evo, List<T> dataList, T value = default(T))
		{
			if (evo == -1)
			{
				evo = 0;
			}
			if (dataList == null || dataList.Count < 1)
			{
				return value;
			}
			if (evo + 1 > dataList.Count)
			{
				value = dataList[dataList.Count - 1];
			} else
			{
				value = dataList[evo];
			}
			return value;
		}
		/// <summary>
		/// Joins the items' ToString results with ", " between them; an empty list gives an empty
		/// string.
		/// </summary>
		public static string Stringify<T>(List<T> list)
		{
			string result = string.Empty;
			foreach (T ability in list)
			{
				if (string.IsNullOrEmpty(result))
				{
					result += ability.ToString();
				}
				else
				{
					result += ", " + ability.ToString();
				}
			}
			return result;	
		}
		public static int Parse(string input, int defaultValue = 100)
		{
			int result;
			// Null or non-numeric input returns defaultValue.
			if (Int32.TryParse(input, out result))
			{
				return result;
			}
			return defaultValue;
		}
        public static int ParseConstant(string constantLookupID, int defaultValue = 100, bool avoidZero = false)
        {
            if (GamedataManager.Instance.Gamedata.Constants.FindByPK(constantLookupID) == null)
            {
                return defaultValue;
            }
            string input = GamedataManager.Instance.Gamedata.Constants.FindByPK(constantLookupID).Value;
            int result = 100;
            // TryParse sets result to 0 when it fails, so a value that cannot be parsed returns 0,
            // not 100, unless avoidZero replaces it.
            Int32.TryParse(input, out result);
            // With avoidZero set, a zero result is replaced by the default.
            if (avoidZero && result == 0)
            {
                return defaultValue;
            }
            return result;
        }
		// Position Functions
		public static Vector3 GetPositionDelta(Vector3 a, Vector3 b)
		{
			return (b - a);
		}
		public static Vector3 GetMoveFromCurve(Vector3 start, Vector3 end, float time, AnimationCurve curve)
		{
			// A curve value of 0 gives start and 1 gives end; values outside 0..1 place the point
			// before start or past end along the same line.
			float val = curve.Evaluate(time);
			Vector3 delta = GetPositionDelta(start, end)*val;
			Vector3 newPos = start;
			newPos.x = delta.x + start.x;
			newPos.y = delta.y + start.y;
			newPos.z = delta.z + start.z;
			return newPos;
		}
		public static Vector3 GetMoveFromFrame(Vector3 current, Vector3 target, float time, ref Vector3 velocity)
		{
			// velocity holds state between calls, so the caller must pass the same variable each
			// frame for the damping to be smooth.
			return Vector3.SmoothDamp(current, target, ref velocity, time);
		}
		public static float GetPositionDistance(Vector3 a, Vector3 b)
		{
			// Same as m = __p1 - p2__ , subsequent .magnitude calculates the distance. 
			return GetPositionDelta(a, b).magnitude;
		}
		public static Vector3 GetTargetDirection(Vector3 a, Vector3 b)
		{
			Vector3 dir = Vector3.zero;
			Vector3 dif = GetPositionDelta(a, b);
			// Points that are nearly the same return the zero vector instead of dividing by a zero
			// length.
			if (dif.magnitude < float.Epsilon)
			{
				return dir;
			}
			dir = dif/dif.magnitude;
			return dir;
		}

        public class AbilityPowerPreviewInfo
        {
            public int InitialPower = 0;
            public int OutputPower = 0;
            public bool Focused = false;
        }
    }
}
