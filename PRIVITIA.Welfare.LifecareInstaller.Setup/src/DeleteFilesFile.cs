/*
 * Parses a CSV list of files to delete into DeleteFileObject items holding a name, a folder and an
 * optional country. Rows of the wrong shape become objects carrying a parse error instead of
 * throwing.
 */
using System;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class DeleteFilesFile : CsvFileParser<DeleteFileObject>, IDeleteFilesFile
    {
        public DeleteFilesFile(Uri uri, bool enumAll = false)
            : base(uri, enumAll)
        {
            ConvertLine = ConvertToDeleteFile;
        }

        public DeleteFilesFile(Stream stream, bool enumAll = false)
            : base(stream, enumAll)
        {
            ConvertLine = ConvertToDeleteFile;
        }

        /// <summary>
        /// Never sets skip, so every row produces an object; a null column array gives an empty
        /// object without Error.
        /// </summary>
        private static DeleteFileObject ConvertToDeleteFile(int position, string line, string[] columns, out bool skip)
        {
            skip = false;

            if (columns == null)
            {
                return new DeleteFileObject
                {
                    Name = string.Empty,
                    Folder = string.Empty,
                    Country = string.Empty,
                    Line = line
                };
            }

            // Columns are taken as read, without trimming; a two-column row gets an empty Country.
            if (columns.Length==2 || columns.Length == 3)
            {
                return new DeleteFileObject
                {
                    Name = columns[0],
                    Folder = columns[1],
                    Country = columns.Length>2 ? columns[2] : string.Empty,
                    Line = line
                };
            }

            // A row with one column or more than three yields this error object, which carries the
            // row position.
            return new DeleteFileObject
            {
                Name = string.Empty,
                Folder = string.Empty,
                Country = string.Empty,
                Error =  string.Format("Parse error on linenumber {0}.",position),
                Line = line
            };
        }
    }
}
