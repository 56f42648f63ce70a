/*
 * Turns a JSON TextAsset under Resources into Type; a missing asset throws on ToString and, like a
 * parse error, yields null.
 */
using UnityEngine;

namespace TalroTix
{
	public class UtilJSON
	{
		public static Type LoadResource<Type>(string pathResource) where Type : class
		{
			// string 跨ぐ
			Type data = null;
			try
			{
				data = JsonUtility.FromJson<Type>(Resources.Load<TextAsset>(pathResource).ToString());
			}
			// https://stackoverflow.com/questions/15572270/how-to-catch-this-exception-when-deserializing-json-text-into-c-sharp-object
			catch (System.Exception)
			{
			}

			return data;
		}
	}
}
