/*
 * Saves an object to an XML file and loads it back with DataContractSerializer. T must be a type
 * that DataContractSerializer can handle, and the same T must be used in both directions.
 * Serialize writes UTF-8 without a byte-order mark and creates or overwrites the file. Both
 * methods pass any failure on to the caller unchanged.
 */
using DDTool.Application.Common.Interface;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// XMLシリアライザ
    /// </summary>
    public class XmlSerializer : IXmlSerializer
    {
        /// <summary>
        /// シリアライズ
        /// </summary>
        /// <typeparam name="T">入力オブジェクトのジェネリック型</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="obj">入力オブジェクト</param>
        /// <exception cref="Exception">シリアライズ失敗</exception>
        public void Serialize<T>(string filePath, T obj)
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(T));
                // Passing false to UTF8Encoding keeps the byte-order mark out of the start of the
                // file.
                var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false) };
                using var xw = XmlWriter.Create(filePath, settings);
                serializer.WriteObject(xw, obj);
            }
            catch (Exception)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// デシリアライズ
        /// </summary>
        /// <typeparam name="T">出力オブジェクトのジェネリック型</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>出力オブジェクト</returns>
        /// <exception cref="Exception">デシリアライズ失敗</exception>
        public T Deserialize<T>(string filePath)
        {
            try
            {
                T value;
                var serializer = new DataContractSerializer(typeof(T));
                using var xw = XmlReader.Create(filePath);
                // ReadObject returns object, so the result is cast to T. The null-forgiving
                // operator only silences the nullable warning and does not check the value.
                value = (T)serializer.ReadObject(xw)!;
                return value;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
