/*
 * Upload request model: the raw bytes are kept out of JSON by JsonIgnore, and Filename and
 * UploadCode travel as fields. The FileInfo constructor reads the whole file into memory and keeps
 * only its name.
 */
using Newtonsoft.Json;
using System.IO;

namespace Selmelio.Core
{
    public class SolriVanUploadRequest : iSerializable
    {
        public SolriVanUploadRequest()
        {
        }

        public SolriVanUploadRequest(FileInfo file) : this(System.IO.File.ReadAllBytes(file.FullName), file.Name)
        {
        }

        public SolriVanUploadRequest(byte[] bytes, string filename)
        {
            File = bytes;
            Filename = filename;
        }

        [JsonIgnore] // can't be sent
        public byte[] File { get; set; }

        public string Filename { get; set; }
        public string UploadCode { get; set; }
    }
}
