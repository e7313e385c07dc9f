/*
 * Converts Android Bitmap values to and from JSON strings for Newtonsoft.Json. WriteJson stores a
 * bitmap as the Base64 text of its PNG encoding, and ReadJson turns such a string token back into
 * a bitmap. A null or recycled bitmap is written as an empty string, and empty, non-string or
 * undecodable input is read as null, so a missing image survives a round trip as null.
 */
using Android.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using Java.Lang;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public class BitmapJsonConverter : JsonConverter<Bitmap>
    {
        private string Serialize(Bitmap bitmap)
        {
            // A recycled bitmap has released its pixel data, so it is treated like null rather
            // than passed to Compress.
            if (bitmap == null || bitmap.IsRecycled)
            {
                return string.Empty;
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // PNG is lossless, so the quality value 100 has no effect on the output bytes.
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, memoryStream);
                var bytes = memoryStream.ToArray();
                var base64 = Convert.ToBase64String(bytes);
                return base64;
            }
        }

        private Bitmap Deserialize(string serializedString)
        {
            if (string.IsNullOrEmpty(serializedString))
            {
                return null;
            }

            try
            {
                var imageBytes = Convert.FromBase64String(serializedString);
                // DecodeByteArray returns null when the bytes are valid Base64 but not a decodable
                // image, so that case also reads as null.
                var bitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                return bitmap;
            }
            catch
            {
                // Malformed Base64 makes FromBase64String throw; catching it turns a corrupt value
                // into a missing image instead of failing the whole deserialization.
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, Bitmap value, JsonSerializer serializer)
        {
            writer.WriteValue(Serialize(value));
        }

        public override Bitmap ReadJson(JsonReader reader, System.Type objectType, Bitmap existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                var str = JToken.Load(reader).ToString();

                return Deserialize(str);
            }

            // Any other token, such as a JSON null, reads as no bitmap.
            return null;
        }
    }
}
