/*
 * Two Json.NET round trips of the same model: one through a JSON string, the other through BSON
 * bytes logged as Base64. Each is read back into a fresh object and logged. JNSubClassModel only
 * adds one string property and neither sample uses it.
 */
using UnityEngine;
using RenleRa.Json.Examples; //for the examples

namespace RenleRa.Json.Examples{
	
	public class JNSimpleObjectSample
	{
		public void Sample()
		{
			JNSimpleObjectModel model = new JNSimpleObjectModel
			{
				IntValue = 5,
				FloatValue = 4.98f,
				StringValue = "Simple Object",
				IntList = new System.Collections.Generic.List<int>{ 4, 7, 25, 34 },
				ObjectType = JNObjectType.BaseClass
			};
			
			//Serialize method using Newtonsoft namespace [it is not required to use it]
			string json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
			
			//Deserialize method, obtaining the model from a string object
			JNSimpleObjectModel modelFromServer = Newtonsoft.Json.JsonConvert.DeserializeObject<JNSimpleObjectModel>(json);
			
			// Logs 4, the length of the list {4, 7, 25, 34} after the round trip.
			Debug.Log(modelFromServer.IntList.Count);
		}
	}

	public class JNBsonSample
	{
		public void Sample(){
			
			JNSimpleObjectModel model = new JNSimpleObjectModel
			{
				IntValue = 5,
				FloatValue = 4.98f,
				StringValue = "Simple Object",
				IntList = new System.Collections.Generic.List<int>{ 4, 7, 25, 34 },
				ObjectType = JNObjectType.BaseClass
			};
			
			//serialize to bson
			byte[] bsonData = new byte[0];
			// ToArray is read after the writer's using block ends, so everything written is in the
			// stream; MemoryStream.ToArray still works on a closed stream.
			using(System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				using (Newtonsoft.Json.Bson.BsonWriter bsonWriter = new Newtonsoft.Json.Bson.BsonWriter(ms))
				{
					Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
					serializer.Serialize(bsonWriter, model);
				}
				bsonData = ms.ToArray();
				// Base64 turns the binary BSON into text that can travel as a string.
				string encoded = System.Convert.ToBase64String(bsonData);
				
				//this part is to send it, 
				Debug.Log(encoded);
			}
			
			//receive and deserialize
			JNSimpleObjectModel modelFromServer;
			// Reads the raw bytes kept from the write step, so the Base64 text is not decoded
			// here.
			using(System.IO.MemoryStream ms2 = new System.IO.MemoryStream(bsonData))
			{
				using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(ms2))
				{
					Newtonsoft.Json.JsonSerializer deserializer = new Newtonsoft.Json.JsonSerializer();
					modelFromServer = deserializer.Deserialize<JNSimpleObjectModel>(reader);
				}
			}
			
			if(modelFromServer != null)
			{
				Debug.Log(modelFromServer.StringValue);
			}
		}
	}
	
	/// <summary>
	/// Public auto-properties, so both the JSON and BSON serializers pick up every property by
	/// name.
	/// </summary>
	public class JNSimpleObjectModel
	{
		public int IntValue { get; set;}
		public float FloatValue { get; set;}
		public string StringValue { get; set;}
		public System.Collections.Generic.List<int> IntList { get; set; }
		public JNObjectType ObjectType { get; set; }
	}
	
	public class JNSubClassModel : JNSimpleObjectModel
	{
		public string SubClassStringValue { get; set; }
	}
}
