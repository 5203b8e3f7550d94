/*
 * Pairs an attachment stream with the file name shown for it, and both email senders read these
 * two properties to build each attachment.
 */
using System;
using System.IO;

namespace Galnevio.WinFormsHelper.Classes
{
    public class CMailAttachement
    {
        Stream m_oStream;
        string m_strFileName;

        public Stream Stream
        {
            get { return m_oStream; }
            set { m_oStream = value; }
        }

        public string FileName
        {
            get { return m_strFileName; }
            set { m_strFileName = value; }
        }

        public CMailAttachement(Stream stream, String fileName)
        {
            this.m_oStream = stream;
            this.m_strFileName = fileName;
        }
    }
}
