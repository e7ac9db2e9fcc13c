/*
 * Json.NET converter for List<double> that rounds every element to 8 decimals, midpoints away from
 * zero, on both reading and writing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class ListDouble8DecimalConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(List<double>);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var value = new List<double>();
        // Any token other than an array start, including JSON null, yields an empty list rather
        // than null.
        if (reader.TokenType == JsonToken.StartArray)
        {
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndArray)
                {
                    break;
                }
                // Elements that are not numbers, such as strings or nulls, are skipped.
                if (reader.TokenType == JsonToken.Float || reader.TokenType == JsonToken.Integer)
                {
                    var singleValue = Convert.ToDouble(reader.Value);
                    // Example: 1.123456789 becomes 1.12345679.
                    value.Add(Math.Round(singleValue, 8, MidpointRounding.AwayFromZero));
                }
            }
        }
        return value;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        var data = (List<double>)value;
        writer.WriteStartArray();
        foreach (var series in data) 
        {
            writer.WriteValue(Math.Round(series, 8, MidpointRounding.AwayFromZero));
        }
        writer.WriteEndArray();
    }
}
