using System;
using Newtonsoft.Json;
using UnityEngine;


/// <summary>
/// Writes the held value as a plain JSON value and reads either a plain value or a one-property
/// object.
/// </summary>
public class SecureValueConverter<T> : JsonConverter {

	public SecureValueConverter() : base() {
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
		writer.WriteValue( ((SecureValue<T>)value).Value );
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
		try {
			if (reader.TokenType == JsonToken.StartObject) {
				reader.Read();
				// Should be the name of our object type 			
				if (reader.TokenType != JsonToken.PropertyName) {
					throw new JsonReaderException ("Error reading Token type at depth " + reader.Depth + " should have found a property name");
				}
				
				// Get to the value 
				reader.Read ();
				// The raw token is converted to T, so JSON integers, which the reader yields as
				// long, load into int and float holders too.
				SecureValue<T> retVal = new SecureValue<T>((T)Convert.ChangeType(reader.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture));

				reader.Read();
				// Should be the ending value 
				if( reader.TokenType != JsonToken.EndObject) {
					throw new JsonReaderException ("Error reading Token type at depth " + reader.Depth + " should have found an object end");
				}
				
				return retVal;				
			}
			
			if (reader.TokenType == JsonToken.Null) {
				// A JSON null gives a holder of default(T) rather than a null reference.
				return new SecureValue<T>(default(T));
			}
			
			return new SecureValue<T>((T)Convert.ChangeType(reader.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture));
		} 
		catch(Exception ex) {
			Debug.Log(ex);
			if (reader != null) {
				Debug.Log(reader.Depth);
			}
			else {
				Debug.Log("reader null");
			}
			// Any read failure is logged and becomes a null field, not an exception.
			return null;
		}
	}

	public override bool CanConvert(Type objectType) {
		return objectType == typeof(SecureValue<T>);
	}
}
