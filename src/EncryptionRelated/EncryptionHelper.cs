/*
 * Converts objects to XML text or bytes, encrypts and decrypts byte arrays and strings with
 * TripleDES, and rebuilds received network packets into NetMsg objects. The string helpers are
 * thin wrappers: encryption goes from string to UTF-8 bytes to EncryptByteToByte to Base64, and
 * decryption runs the same chain backwards. A string encrypted here must therefore be decrypted
 * with DecryptStrToStr and the same use_net_key choice. The cipher key is rebuilt on every call
 * from one of two static key strings. DecryptDataToNetMsg is the receive half of the fixed-size
 * packet format that NetworkClient.SendServer writes.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography;
using System.Text;
using NetworkOperatingMessage;
using System.Runtime.Serialization.Formatters.Binary;

namespace EncryptionRelated
{
    public static class EncryptionHelper
    {
        // encryption keys
        private static string hashKeyForNet = "NET_KEY_PLACEHOLDER";
        /// <summary>
        /// hashKeyForNet is picked when use_net_key is true and this one otherwise; changing either
        /// string means data encrypted under the old string no longer decrypts.
        /// </summary>
        private static string hashKeyForSave = "SAVE_KEY_PLACEHOLDER";

        // methods
        public static byte[] SerializeToByte<T>(this T toSerialize)
        {
            // Goes through the XML string so that DeserializeFromByte can reverse it by decoding
            // UTF-8 and parsing; the bytes are XML text, not a compact binary form.
            string str = SerializeToStr<T>(toSerialize);
            return Encoding.UTF8.GetBytes(str);
        }
        public static T DeserializeFromByte<T>(this byte[] toDeserialize)
        {
            // Expects UTF-8 bytes as produced by SerializeToByte; bytes in another encoding give a
            // different string, and the XML parse can then fail.
            string str = Encoding.UTF8.GetString(toDeserialize);
            return DeserializeFromStr<T>(str);
        }


        // serialize and serialize
        public static string SerializeToStr<T>(this T toSerialize)
        {
            // A new XmlSerializer is built per call for the static type T, so the object is
            // written through T's public fields and properties, and the reader must use the same
            // T.
            System.Xml.Serialization.XmlSerializer xml_serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(T));
            System.IO.StringWriter str_writer = new System.IO.StringWriter();

            xml_serializer.Serialize(str_writer, toSerialize);

            return str_writer.ToString();
        }
        public static T DeserializeFromStr<T>(this string toDeserialize)
        {
            System.Xml.Serialization.XmlSerializer xml_deserializer =
                          new System.Xml.Serialization.XmlSerializer(typeof(T));

            System.IO.StringReader str_reader = new System.IO.StringReader(toDeserialize);
            // DTD content in the input is ignored, and with a null resolver no external entity or
            // schema is fetched while parsing.
            System.Xml.XmlReader xml_reader = System.Xml.XmlReader.Create(str_reader,
                new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore, XmlResolver = null });

            // Deserialize throws InvalidOperationException when the text is not valid XML for T.
            return (T)xml_deserializer.Deserialize(xml_reader);
        }


        /// <summary>
        /// encrypt byte[] and return encrypted byte[]
        /// </summary>
        public static byte[] EncryptByteToByte(byte[] input_as_byte, bool use_net_key = true)
        {
            byte[] toEncryptArray = input_as_byte;

            // The default of true selects the key used for network packets.
            string key = use_net_key ? hashKeyForNet : hashKeyForSave;
            using (MD5CryptoServiceProvider hashmd5 =
                new MD5CryptoServiceProvider())
            {
                // MD5 always yields 16 bytes, which is a valid two-key TripleDES key length, so a
                // key string of any length works.
                byte[] keyArray = hashmd5.ComputeHash(
                    Encoding.UTF8.GetBytes(key));

                // DecryptByteToByte builds its cipher with exactly these Key, Mode and Padding
                // settings; the two must stay in step or decryption fails.
                using (TripleDESCryptoServiceProvider tdes =
                    new TripleDESCryptoServiceProvider()
                    {
                        Key = keyArray,
                        Mode = CipherMode.ECB,
                        Padding = PaddingMode.PKCS7
                    })
                {
                    ICryptoTransform cTransform = tdes.CreateEncryptor();
                    // PKCS7 always adds 1 to 8 bytes, so the output is the next multiple of 8
                    // above the input length: 508 bytes become 512, 512 become 520, and an empty
                    // array becomes 8.
                    return
                        cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                }
            }
        }
        /// <summary>
        /// encrypt string and return encrypted byte[]
        /// </summary>
        public static byte[] EncryptStrToByte(string input_as_string, bool use_net_key = true)
        {
            return EncryptByteToByte(Encoding.UTF8.GetBytes(input_as_string), use_net_key);
        }

        /// <summary>
        /// encrypt string and return encrypted string
        /// </summary>
        public static string EncryptStrToStr(string input_as_string, bool use_net_key = true)
        {
            byte[] resultArray = EncryptStrToByte(input_as_string, use_net_key);
            // Base64 lets the ciphertext travel as a string; DecryptStrToStr expects exactly this
            // form.
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// decrypt byte[] and return decrypted byte[]
        /// </summary>
        public static byte[] DecryptByteToByte(byte[] input_as_byte, bool use_net_key = true)
        {
            byte[] toDecryptArray = input_as_byte;

            string key = use_net_key ? hashKeyForNet : hashKeyForSave;
            using (MD5CryptoServiceProvider hashmd5 =
                new MD5CryptoServiceProvider())
            {
                byte[] keyArray = hashmd5.ComputeHash(
                    Encoding.UTF8.GetBytes(key));

                using (TripleDESCryptoServiceProvider tdes =
                    new TripleDESCryptoServiceProvider()
                    {
                        Key = keyArray,
                        Mode = CipherMode.ECB,
                        Padding = PaddingMode.PKCS7
                    })
                {
                    // The input length must be a multiple of 8, or TransformFinalBlock throws
                    // CryptographicException; padding is stripped, so 512 bytes come back as 508.
                    ICryptoTransform cTransform = tdes.CreateDecryptor();
                    return
                        cTransform.TransformFinalBlock(
                            toDecryptArray, 0, toDecryptArray.Length);
                }
            }
        }
        /// <summary>
        /// decrypt byte[] and return decrypted string
        /// </summary>
        public static string DecryptByteToStr(byte[] input_as_byte, bool use_net_key = true)
        {
            byte[] resultArray = DecryptByteToByte(input_as_byte, use_net_key);
            return Encoding.UTF8.GetString(resultArray);
        }
        /// <summary>
        /// decrypt string and return decrypted string
        /// </summary>
        public static string DecryptStrToStr(string input_as_string, bool use_net_key = true)
        {
            // The input must be Base64 as produced by EncryptStrToStr; anything else makes
            // Convert.FromBase64String throw FormatException.
            return DecryptByteToStr(Convert.FromBase64String(input_as_string), use_net_key);
        }

        public static NetMsg DecryptDataToNetMsg(byte[] rec_encrypted_buffer, int BufferSizeBeforeEncryption)
        {
            // Always uses the network key, matching SendServer.
            byte[] rec_buffer = DecryptByteToByte(rec_encrypted_buffer, use_net_key: true);
            // With the default sizes, a 512-byte packet decrypts to 508 bytes and passes. Any
            // other length is logged with both sizes and returns null, which the message pump
            // treats as a dropped packet.
            if (rec_buffer.Length != BufferSizeBeforeEncryption)
            {
                UnityEngine.Debug.Log(
                   "received raw buffer-size: " + rec_encrypted_buffer.Length
                   + ", decrypted-size: " + rec_buffer.Length);
                UnityEngine.Debug.LogError("decrypted-buffer does NOT have defined buffer-size");
                return null;
            }

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter
                = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The binder limits which types the formatter may create, so it has to be set before
            // Deserialize runs.
            formatter.Binder = new NetMsgBinder();
            System.IO.MemoryStream stream = new System.IO.MemoryStream(rec_buffer);
            // The buffer holds the serialized message followed by the zero bytes left over from
            // SendServer's fixed-size buffer. Deserialization stops at the end of the serialized
            // object, so those zeros are not read. A type refused by the binder surfaces here as
            // SerializationException.
            NetMsg msg = (NetMsg)formatter.Deserialize(stream);
            return msg;
        }

        // only network message types may be created from received data
        private sealed class NetMsgBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The assembly name in the stream is ignored; the type name is looked up only in
                // the assembly that defines NetMsg.
                Type type = typeof(NetMsg).Assembly.GetType(typeName);
                // Null means no such type exists there; anything that is not NetMsg or a subclass
                // is refused, so only message classes come out of received data.
                if (type == null || !typeof(NetMsg).IsAssignableFrom(type))
                    throw new SerializationException("unexpected type in network message: " + typeName);
                return type;
            }
        }
    }




}
