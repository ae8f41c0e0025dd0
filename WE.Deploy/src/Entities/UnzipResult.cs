/*
 * Tracks extracted and failed files; Success is true exactly when none failed, even if nothing was
 * extracted.
 */
using System.Collections.Generic;

namespace WE.Deploy.Entities
{
    public class UnzipResult
    {
        public List<string> FilesExtracted { get; set; }
        public List<string> FilesFailed { get; set; }
        public bool Success
        {
            get
            {
                return FilesFailed.Count == 0;
            }
        }

        public UnzipResult()
        {
            FilesExtracted = new List<string>();
            FilesFailed = new List<string>();
        }

        /// <summary>
        /// Returns a new result with b's entries before c's, leaving both unchanged; e.g. 2
        /// extracted plus 3 extracted and 1 failed gives 5 extracted, Success false.
        /// </summary>
        public static UnzipResult operator +(UnzipResult b, UnzipResult c)
        {
            var result = new UnzipResult();
            result.FilesExtracted.AddRange(b.FilesExtracted);
            result.FilesExtracted.AddRange(c.FilesExtracted);
            result.FilesFailed.AddRange(b.FilesFailed);
            result.FilesFailed.AddRange(c.FilesFailed);
            return result;
        }
    }
}
