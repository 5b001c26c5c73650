/*
 * Wraps a document to print around a FileInfo captured at construction. The constructor sets
 * FileInfo, MimeType and AlreadyRendered only if the path is non-empty and the file exists at that
 * moment. Otherwise every property returns its fallback: empty name, null path and extension,
 * false and zero. MimeType also stays null in that case, even when one was passed in.
 */
using System.IO;

namespace iPrint.Print
{
    public class iPrintFile
    {
        FileInfo fileInfo = null;

        protected internal string MimeType;

        protected internal string DocName
        {
            get
            {
                if (fileInfo == null)
                {
                    // An empty name rather than null for a missing file, unlike FullPath and
                    // Extention.
                    return "";
                }
                else
                {
                    return fileInfo.Name;
                }
            }
        }

        protected internal string FullPath
        {
            get
            {
                if (fileInfo == null)
                {
                    return null;
                }
                else
                {
                    return fileInfo.FullName;
                }
            }
        }

        protected internal string Extention
        {
            get
            {
                if (fileInfo == null)
                {
                    return null;
                }
                else
                {
                    return fileInfo.Extension;
                }
            }
        }

        protected internal bool Exists
        {
            get
            {
                if (fileInfo == null)
                {
                    return false;
                }
                else
                {
                    // FileInfo.Exists can hold a cached answer, so File.Exists checks the disk
                    // again.
                    return fileInfo.Exists && File.Exists(fileInfo.FullName);
                }
            }
        }

        protected internal long Length
        {
            get
            {
                if (fileInfo == null)
                {
                    return 0;
                }
                else
                {
                    return fileInfo.Length;
                }
            }
        }

        internal bool AlreadyRendered = false;

        protected internal iPrintFile(string docPath, string mimetype = null)
        {
            if (!string.IsNullOrEmpty(docPath) && File.Exists(docPath))
            {
                this.fileInfo = new FileInfo(docPath);

                this.MimeType = mimetype;
                if (string.IsNullOrEmpty(mimetype))
                    this.MimeType = System.Web.MimeMapping.GetMimeMapping(this.FullPath);
                this.AlreadyRendered = false;
            }
        }
    }
}
