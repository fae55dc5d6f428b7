// Stand-in for the Chilkat .NET component (commercial, not served by any package registry).
// It has only the members POPcon calls and hands the real work to MailKit/MimeKit and System.Net.
//
// Mime: one MIME entity parsed by MimeKit. As in Chilkat, NumParts counts the direct sub-parts
// of a multipart entity and is 0 for a single-part one.
using System.IO;
using System.Text;
using MimeKit;

namespace Chilkat
{
    public class Mime
    {
        MimeEntity entity;
        byte[] raw = new byte[0];

        public Mime() { }

        Mime(MimeEntity entity) { this.entity = entity; }

        public bool UnlockComponent(string unlockCode) { return true; } // no licence in the stand-in

        /// <summary>
        /// Loads a MIME file. A missing or unreadable file throws (the callers catch that as
        /// "could not read file"); content MimeKit cannot parse gives false.
        /// </summary>
        public bool LoadMimeFile(string path)
        {
            raw = File.ReadAllBytes(path);
            entity = null;
            try
            {
                entity = MimeEntity.Load(new MemoryStream(raw, false));
                return true;
            }
            catch (System.FormatException)
            {
                return false;
            }
        }

        /// <summary>The bytes of the loaded file; for a sub-part, the part as MimeKit writes it.</summary>
        public byte[] GetMimeBytes()
        {
            if (entity == null || raw.Length > 0)
                return (byte[])raw.Clone();
            using (MemoryStream ms = new MemoryStream())
            {
                entity.WriteTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Sets a header of the entity, replacing one of the same name.</summary>
        public void SetHeaderField(string name, string value)
        {
            entity.Headers[name] = value;
            raw = new byte[0];
        }

        public int NumParts { get { return (entity as Multipart)?.Count ?? 0; } }

        public Mime GetPart(int index)
        {
            Multipart multipart = entity as Multipart;
            return multipart != null && index >= 0 && index < multipart.Count ? new Mime(multipart[index]) : null;
        }

        public string Filename
        {
            get { return entity?.ContentDisposition?.FileName ?? entity?.ContentType.Name ?? ""; }
        }

        /// <summary>The decoded body of a leaf part as text; "" for a multipart container.</summary>
        public string GetBodyDecoded()
        {
            TextPart text = entity as TextPart;
            if (text != null)
                return text.Text ?? "";
            MessagePart inner = entity as MessagePart;
            if (inner != null)
                return inner.Message?.ToString() ?? "";
            MimePart part = entity as MimePart;
            if (part == null || part.Content == null)
                return "";
            using (MemoryStream ms = new MemoryStream())
            {
                part.Content.DecodeTo(ms);
                Encoding encoding = Encoding.UTF8;
                try
                {
                    if (!string.IsNullOrEmpty(part.ContentType.Charset))
                        encoding = Encoding.GetEncoding(part.ContentType.Charset);
                }
                catch
                {
                }
                return encoding.GetString(ms.ToArray());
            }
        }
    }
}
