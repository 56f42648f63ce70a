/*
 * Serializable per-field record pairing a field id with its win flag, created and updated through
 * UserDataGlobal.SetFieldWin.
 */
using System;

namespace Game {
	[Serializable]
	public class UserDataField {
		public string FieldId;
		public bool IsWin;
	}
}
