namespace Dashboard.DB
{    
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using MySqlConnector;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Класс отвечает за формирование запросов к базе данных.
    /// </summary>
    public class DataProvider
    {
        #region Methods
        /// <summary>
        /// Выполняет хранимую процедуру и записывает полученный текст в поток.
        /// </summary>
        /// <param name="outputStream">Поток, в который записываются данные.</param>
        /// <param name="storeName">Имя хранимой процедуры.</param>
        /// <param name="showPreambule">показывать ли предамбулу в файле (маркер UTF-8)</param>
        /// <param name="sqlParams">Параметры запроса.</param>
        /// <returns>Количество записанных байт.</returns>
        public long StoredToStream(Stream outputStream, string storeName, bool showPreambule, params MySqlParameter[] sqlParams)
        {
            // Byte count of the UTF-8 text written, with the preamble; stays 0 when the
            // procedure returns no row.
            long length = 0;
            // The connection string comes from the "ConnectionString" entry in the application
            // config, and the connection is closed when the block ends.
            using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                // The procedure name is put straight into the command text, so it must be a plain
                // procedure name. Values go only through sqlParams, named in the CALL in their order.
                MySqlCommand cmdBlob = new MySqlCommand(string.Format("CALL {0}({1})", storeName, string.Join(", ", sqlParams.Select(p => "@" + p.ParameterName.TrimStart('@')))), conn);
                cmdBlob.Parameters.AddRange(sqlParams);
                // The connection is opened only after the command is built, so it stays open just
                // for the read.
                conn.Open();
                // SequentialAccess streams large values instead of loading the whole row, but the
                // bytes of column 0 must then be read in rising order.
                MySqlDataReader reader = cmdBlob.ExecuteReader(CommandBehavior.SequentialAccess);
                // Only the first column of the first row is written.
                if (reader.Read())
                { //If returns blob
                    length = WriteValue(outputStream, reader, showPreambule);
                }
            }
            return length;
        }

        /// <summary>
        /// Записывает текст из запрса в поток.
        /// </summary>
        /// <param name="outputStream">Поток, в который записываются данные.</param>
        /// <param name="reader">Результат запроса.</param>
        /// <param name="showPreambule">показывать ли предамбулу в файле (маркер UTF-8)</param>
        /// <returns>Количество записанных байт.</returns>
        private static long WriteValue(Stream outputStream, MySqlDataReader reader, bool showPreambule)
        {
            // Counts UTF-8 output bytes, not source bytes. Example: 1024 Cyrillic source bytes
            // give 2048 UTF-8 bytes.
            long length = 0;
            int bufferSize = 1024;
            byte[] outbyte = new byte[bufferSize];
            long bytesRead;
            // Next offset into the column. It only grows, which sequential access requires.
            int startIndex = 0;

            // The source text is single-byte Windows-1251, so every byte is one whole character
            // and a chunk can be converted on its own without splitting a character.
            const int cp1251CodePage = 1251;
            Encoding enc1251 = Encoding.GetEncoding(cp1251CodePage);
            Encoding encUtf = Encoding.UTF8;
            // The writer is not disposed, so the caller's stream stays open.
            BinaryWriter writer = new BinaryWriter(outputStream, encUtf);

            if (showPreambule)
            {
                // The BOM is written before any text and counted in length, which becomes the
                // response's Content-Length.
                writer.Write(encUtf.GetPreamble());//выводим предамбулу
                length = encUtf.GetPreamble().Length;
            }

            bytesRead = reader.GetBytes(0, startIndex, outbyte, 0, bufferSize);
            startIndex += (int)bytesRead;
            // The whole buffer is converted. That is correct only when the read filled it, and the
            // loop below uses it only in that case.
            byte[] res = Encoding.Convert(enc1251, encUtf, outbyte);

            // A full buffer means more may follow. Example: 2500 bytes are read as 1024, 1024 and
            // 452, so the loop writes two chunks and the tail handles 452.
            while (bytesRead == bufferSize)
            {
                length += res.Length;
                writer.Write(res);
                // Each chunk is flushed so the stream receives data while the read continues.
                writer.Flush();
                bytesRead = reader.GetBytes(0, startIndex, outbyte, 0, bufferSize);
                startIndex += (int)bytesRead;
                res = Encoding.Convert(enc1251, encUtf, outbyte);
            }

            // Only the bytes actually read are converted. If the length is an exact multiple of
            // 1024, the last read returns 0 and nothing more is written.
            byte[] last = new byte[bytesRead];
            Array.Copy(outbyte, last, bytesRead);
            res = Encoding.Convert(enc1251, encUtf, last);
            length += res.Length;
            writer.Write(res);
            writer.Flush();
            return length;
        }
        #endregion
    }
}
