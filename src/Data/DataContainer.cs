using UnityEngine;
using Newtonsoft.Json;
using Data;

/// <summary>
/// Holds the one shared instance of a data model. On first use the static content is read from
/// the text resource "Data/{type name}" (for Root, Resources/Data/Root.json), then the model
/// loads the player's records.
/// </summary>
public class DataContainer<T> where T : class, IContext
{
	#region Variables (static)

	const string RESOURCE_PATH = "Data/";

	static T data;
	#endregion


	#region Properties

	public static T Data
	{
		get
		{
			if (data == null)
			{
				TextAsset asset = Resources.Load<TextAsset>(RESOURCE_PATH + typeof(T).Name);
				data = JsonConvert.DeserializeObject<T>(asset.text);
				data.LoadContext();
			}
			return data;
		}
	}
	#endregion
}
