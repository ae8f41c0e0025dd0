using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.Common.Extensions;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    ///     Principal de Parser de Fichiers CSV. Sert de base pour la création des parser de fichiers CSV spécifiques
    ///     Le contenu passé en entrée est copié en mémoire avant traitement.
    /// </summary>
    public abstract class CsvFileParser<T> : IEnumerable<T>, IDisposable where T : class
    {
        public delegate T ConvertLineDelegate(int position, string line, string[] columns,out bool skip);

        protected ConvertLineDelegate ConvertLine;

        /// <summary>
        ///     Le flux donc l'enumeration se sert pour traiter le fichier
        /// </summary>
        readonly Stream _stream;

        readonly bool _enumAll;
        
        /// <summary>
        ///     Description des erreurs produites par le parser, si le parametres de verifications d'erreurs est active
        /// </summary>
        public List<string> ErrorList { get; private set; }

        /// <summary>
        ///     Fichier "null" sera traité comme un fichier ne contenant rien
        /// </summary>
        /// <param name="enumAll">
        /// Si false (default) les lignes vides ou en commentaires (i.e. commencant par #) ne seront pas passées à la fonction ConvertLine
        /// Si true elle seront passé avec split(columns) == null 
        /// </param>
        protected CsvFileParser(Uri uri,bool enumAll=false)
        {
            ErrorList=new List<string>();

            if (uri != null && uri.Exists())
            {
                using (var readStream = uri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (var ms = new MemoryStream())
                    {
                        readStream.CopyTo(ms);
                        _stream = new MemoryStream(ms.ToArray());
                    }
                }
            }
            else
            {
                _stream = new MemoryStream();
            }
            _enumAll = enumAll;
        }

        /// <summary>
        ///    Construclteur à utiliser si on reçoit un stream, pas un fichier. Le stream est lu depuis sa position courante
        /// </summary>
        protected CsvFileParser(Stream stream, bool enumAll = false)
        {
            ErrorList = new List<string>();
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                _stream = new MemoryStream(ms.ToArray());
            }
            _enumAll = enumAll;
        }


        public IEnumerator<T> GetEnumerator()
        {
            if (_stream.CanSeek)
            {
                _stream.Seek(0, SeekOrigin.Begin);
            }
            return new Enumerator(ConvertLine,_stream,_enumAll);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            if (_stream.CanSeek)
            {
                _stream.Seek(0, SeekOrigin.Begin);
            }
            
            return new Enumerator(ConvertLine,_stream,_enumAll);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _stream.Dispose();
            }
        }



        private class Enumerator : IEnumerator<T>
        {
            int _position;
            readonly ConvertLineDelegate _convertLine;
            readonly bool _enumAll;
            readonly StreamReader _streamReader;
            T _currentObject;
    
            public Enumerator(ConvertLineDelegate convertLine, Stream stream, bool enumAll)
            {
                _convertLine = convertLine;
                _position = 0;
                _enumAll = enumAll;
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    var bytes = ms.ToArray();
                    _streamReader = new StreamReader(new MemoryStream(bytes),EncodingHelper.GetEncoding(bytes));
                }
            }
            public void Dispose()
            {
            }
            public bool MoveNext()
            {
                _currentObject = GetNextObject();
                if (_currentObject == null)
                {
                    return false;
                }
                return true;
            }
            private T GetNextObject()
            {
                var line = _streamReader.ReadLine();
                while (line != null)
                {
                    T obj = null;

                    var skip = true;
                    _position++;
                    var trimmedLine = line.Trim();
                    if (trimmedLine.StartsWith("#") || trimmedLine.Length == 0)
                    {
                        if (_enumAll)
                        {
                            obj = _convertLine(_position, line, null, out skip);
                        }
                    }
                    else
                    {
                        var columns = trimmedLine.Split(';');
                        obj = _convertLine(_position, line, columns, out skip);
                    }

                    if (obj != null || !skip)
                    {
                        return obj;
                    }
                    line = _streamReader.ReadLine();
                }
                return default(T);
            }
            public void Reset()
            {
                throw new NotSupportedException("Reset not supported");
            }
            object IEnumerator.Current
            {
                get { return Current; }
            }
            public T Current
            {
                get
                {
                    if (_currentObject != null)
                    {
                        return _currentObject;
                    }
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
