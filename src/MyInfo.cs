/*
 * Data shape for a user profile with a name, an ID and a nested picture object (picture.data.url),
 * laid out to match JSON keys that Newtonsoft.Json can map onto the public fields by name.
 */
using System;
using Newtonsoft.Json;

public class MyInfo
{
	public String id;
	public String first_name;
	public String last_name;
	
	public Picture picture;
	
	public class Picture
	{
		public PictureInfo data;
		
		public class PictureInfo {
			public String url;
			public bool is_silhouette;
			
			/// <summary>
			/// Read-only alias of is_silhouette with a C#-style name.
			/// </summary>
			public bool isSilhouette 
			{
				get {return is_silhouette;}
			}
		}
	}
}
