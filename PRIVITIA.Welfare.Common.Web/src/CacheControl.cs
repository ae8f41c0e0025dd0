/*
 * Decides the HTTP reply for a file on disk: GetResponseStatusCode picks 404, 200 or 304 from the
 * file's existence and the browser's If-Modified-Since header, and stamps Last-Modified.
 * SetResponseStatus applies only that code, while SendFile also writes the file and ends the
 * response.
 */
using System;
using System.Web;
using System.IO;

namespace PRIVITIA.Welfare.Common.Web
{
    public class CacheControl
    {
        private HttpResponse m_response = null;
        private HttpRequest m_request = null;
        private string m_fileName;

        /// <summary>
        /// Nothing is checked here; a null response or request, or an empty path, later yields 404.
        /// </summary>
        public CacheControl( HttpResponse response, HttpRequest request, string fileName )
        {
            m_response = response;
            m_fileName = fileName;
            m_request = request;
        }

        public bool SetResponseStatus()
        {
            m_response.StatusCode = GetResponseStatusCode();
            // True when the file was found, whether the code is 200 or 304.
            return ( m_response.StatusCode != 404 );
        }

        public int GetResponseStatusCode()
        {
            //return as not found if we can't work out what status to return...
            int nRetStatus = 404;

            if ( !string.IsNullOrEmpty( m_fileName ) && m_response != null
                && m_request != null )
            {
                FileInfo fileInfo = new FileInfo( m_fileName );
                if ( fileInfo.Exists )
                {
                    DateTime lastWriteTime = fileInfo.LastWriteTime;

                    m_response.Cache.SetLastModified( fileInfo.LastWriteTime );
                    nRetStatus = 200;

                    if ( !string.IsNullOrEmpty( m_request.Headers[ "If-Modified-Since" ] ) )
                    {
                        string str = m_request.Headers[ "If-Modified-Since" ];
                        int nPos = -1;
                        // Keeps only the text before any semicolon; DateTime.Parse throws on text
                        // it cannot read.
                        if ( ( nPos = str.IndexOf( ";" ) ) != -1 )
                        {
                            str = str.Substring( 0, nPos );
                        }

                        DateTime dt = DateTime.Parse( str );

                        // Milliseconds are ignored, since HTTP dates carry whole seconds: a write
                        // at 10:15:30.742 matches a header of 10:15:30.
                        if ( lastWriteTime.Date == dt.Date && lastWriteTime.Hour == dt.Hour
                            && lastWriteTime.Minute == dt.Minute && lastWriteTime.Second == dt.Second )
                        {
                            nRetStatus = 304;
                            m_response.AddHeader( "Content-Length", "0" );
                        }
                    }
                }
            }

            return nRetStatus;

        }

        public void SendFile()
        {
            m_response.Clear();
            m_response.ContentType = ContentTypes.FromFilename( m_fileName );

            // On 404 nothing is written, so the missing file is never opened.
            int nStatus = GetResponseStatusCode();
            m_response.StatusCode = nStatus;
            if ( nStatus == 200 )
            {
                m_response.WriteFile( m_fileName );
            }

            // End stops the rest of the page from running, so nothing is appended after the file.
            m_response.End();
        }
    }
}
