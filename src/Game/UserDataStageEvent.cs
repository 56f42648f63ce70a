/*
 * Serializable list of completion flags, one per event in the stage's AppDataStageEvent.Data,
 * matched by position.
 */
using System;
using System.Collections.Generic;
using TalroTix;
using EllaVik;
using Game;

namespace Game {
    [Serializable]
	public class UserDataStageEvent {
        public List<bool> Finish;

        /// <summary>
        /// Every flag starts false, and the list length is set by the event count given at
        /// construction.
        /// </summary>
        public UserDataStageEvent (AppDataStageEvent appDataStageEvent) {
            int len = appDataStageEvent.Data.Length;
            Finish = new List<bool>(len);
            for (int cou = 0; cou < len; cou++) {
                Finish.Add(false);
            }
        }
    }
}
