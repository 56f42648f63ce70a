/*
 * Exposes a single writable static flag, IsTrial, which starts as true.
 */
using TalroTix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using EllaVik;
using Game;

namespace Game {
	public class TrialManagement {
		public static bool IsTrial = true;
	}
}
