/*
 * Writes the output of a stored procedure straight into an HTTP response as UTF-8 text, then
 * flushes and ends the response.
 */
using MySqlConnector;
using System.Web;
using ServicesExt;
using NLog;

namespace Dashboard.Helpers
{
    public class StoredToResponseMngr
    {
        public static void StoredToJsResponse(string procedure, params MySqlParameter[] sqlParams)
        {
            // Uses the current request's response, a JavaScript content type and the preamble
            // enabled.
            StoredJsonToResponse(HttpContext.Current.Response, procedure, "application/javascript", true, sqlParams);
        }

        public static void StoredJsonToResponse(HttpResponse response, string storedProcedure, string contentType, bool showPreambule, params MySqlParameter[] sqlParams)
        {
            // Drops any buffered output and headers, so the body holds only the procedure output.
            response.Clear();

            // client for json
            response.ContentType = contentType;
            response.Charset = System.Text.Encoding.UTF8.WebName;
            response.ContentEncoding = System.Text.Encoding.UTF8;

            var stream = response.OutputStream;

            // The size returned after writing is sent as Content-Length.
            var streamSize = new DB.DataProvider().StoredToStream(stream, storedProcedure, showPreambule, sqlParams);

            response.AddHeader("Content-Length", streamSize.ToString());
            response.Flush();
            response.Close();
        }
    }
}
