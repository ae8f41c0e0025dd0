/*
 * Maps a file name to a MIME type string by looking up its lower-cased extension in a fixed table,
 * with application/octet-stream as the fallback. The table lives in a private nested class whose
 * single instance a static field initializer builds the first time ContentTypes is used; after
 * that it is only read. The constructor fills the dictionary from top to bottom with Add calls. A
 * few later indexer assignments replace earlier entries, so for those extensions the last write in
 * source order is the value callers get.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIVITIA.Welfare.Common.Formatters
{
	public class ContentTypes
	{
		#region Statics
        /// <summary>
        /// Takes the extension with Path.GetExtension, which keeps the leading period and gives an
        /// empty string for a name without one, then lower-cases it and looks it up. Example:
        /// "Report.final.PDF" gives ".PDF", then ".pdf", then "application/pdf". "data.tar.gz"
        /// gives ".gz", which has no entry, so the fallback is returned, as it is for a name with
        /// no extension.
        /// </summary>
        public static string FromFilename(string filename)
        {
            string contentType;
            // Only the part from the last period onward comes back, so a table key containing two
            // periods, such as ".pcf.z", is looked up first with the extension before it added. A
            // null filename makes GetExtension return null, and the ToLower call below then throws
            // NullReferenceException.
            string ext = Path.GetExtension(filename);
            if (m_types.content_types.TryGetValue((Path.GetExtension(Path.GetFileNameWithoutExtension(filename)) + ext).ToLower(), out contentType))
                return contentType;

            // The dictionary uses the default ordinal, case-sensitive comparer, so lower-casing
            // here is what makes ".JPG" and ".jpg" match. New keys must therefore be written in
            // lower case with their leading period to be found. On a miss TryGetValue sets
            // contentType to null, which the next line replaces.
            if (!m_types.content_types.TryGetValue(ext.ToLower(), out contentType))
            {
                // Extensions missing from the table, such as .docx or .xlsx, get this generic
                // binary type. The table's own .bin entry maps to the same string.
                contentType = "application/octet-stream";
            }

            return contentType;
        }
		#endregion

		#region Privates
		/// <summary>
		/// Built once, before first use of ContentTypes. If the Types constructor throws, for
		/// example on a duplicate Add, the type initializer fails and every later FromFilename call
		/// throws TypeInitializationException.
		/// </summary>
		private static Types m_types = new Types();

		/// <summary>
		/// Holds the extension table; it is private, so only FromFilename reads it.
		/// </summary>
		private class Types
		{
			/// <summary>
			/// Keys are extensions with their leading period and values are MIME type strings; the
			/// shown code never changes the dictionary after the constructor returns.
			/// </summary>
			public Dictionary<string, string> content_types = new Dictionary<string, string>();

			/// <summary>
			/// Each Add throws ArgumentException when the key already exists, so a key may appear
			/// in only one Add. To change an earlier entry the code assigns through the indexer,
			/// which replaces the value. That assignment must come after the Add it replaces, or
			/// the later Add would throw.
			/// </summary>
			public Types()
			{
				// Standard application types come first; several extensions can share one type, as
				// .doc and .dot do.
				content_types.Add(".ez", "application/andrew-inset");
                content_types.Add(".cu", "application/cu-seeme");
                content_types.Add(".tsp", "application/dsptype");
                // Replaced further down by the .spl indexer assignment, so FromFilename never
                // returns this value.
                content_types.Add(".spl", "application/futuresplash");
                content_types.Add(".hta", "application/hta");
                content_types.Add(".jar", "application/java-archive");
                content_types.Add(".ser", "application/java-serialized-object");
                content_types.Add(".class", "application/java-vm");
                content_types.Add(".hqx", "application/mac-binhex40");
                // Replaced in the image block by an image type, so .cpt names never get this
                // value.
                content_types.Add(".cpt", "application/mac-compactpro");
                content_types.Add(".nb", "application/mathematica");
                content_types.Add(".mdb", "application/msaccess");
                content_types.Add(".doc", "application/msword");
                content_types.Add(".dot", "application/msword");
                // Returns the same string as the fallback in FromFilename, so this entry does not
                // change results.
                content_types.Add(".bin", "application/octet-stream");                
                content_types.Add(".oda", "application/oda");
                content_types.Add(".ogg", "application/ogg");
                // FromFilename returns application/pdf for .pdf names.
                content_types.Add(".pdf", "application/pdf");
                content_types.Add(".key", "application/pgp-keys");
                content_types.Add(".pgp", "application/pgp-signature");
                content_types.Add(".prf", "application/pics-rules");
                content_types.Add(".ps", "application/postscript");
                content_types.Add(".ai", "application/postscript");
                content_types.Add(".eps", "application/postscript");
                content_types.Add(".rar", "application/rar");
                content_types.Add(".rdf", "application/rdf+xml");
                content_types.Add(".rss", "application/rss+xml");
                content_types.Add(".smi", "application/smil");
                content_types.Add(".smil", "application/smil");
                content_types.Add(".wpd", "application/wordperfect");
                content_types.Add(".wp5", "application/wordperfect5.1");
                content_types.Add(".xhtml", "application/xhtml+xml");
                content_types.Add(".xht", "application/xhtml+xml");
                content_types.Add(".xml", "application/xml");
                content_types.Add(".xsl", "application/xml");
                content_types.Add(".zip", "application/zip");
                // Vendor (vnd.) types follow. Of the office formats, only the older single-file
                // extensions such as .doc, .xls and .ppt appear.
                content_types.Add(".cdy", "application/vnd.cinderella");
                content_types.Add(".xul", "application/vnd.mozilla.xul+xml");
                content_types.Add(".xls", "application/vnd.ms-excel");
                content_types.Add(".xlb", "application/vnd.ms-excel");
                content_types.Add(".xlt", "application/vnd.ms-excel");
                content_types.Add(".cat", "application/vnd.ms-pki.seccat");
                content_types.Add(".stl", "application/vnd.ms-pki.stl");
                content_types.Add(".ppt", "application/vnd.ms-powerpoint");
                content_types.Add(".pps", "application/vnd.ms-powerpoint");
                // OpenDocument types: one extension per document kind, with the variants beginning
                // "ot" (.otg, .otp, .ots, .ott) mapping to the matching template types.
                content_types.Add(".odc", "application/vnd.oasis.opendocument.chart");
                content_types.Add(".odb", "application/vnd.oasis.opendocument.database");
                content_types.Add(".odf", "application/vnd.oasis.opendocument.formula");
                content_types.Add(".odg", "application/vnd.oasis.opendocument.graphics");
                content_types.Add(".otg", "application/vnd.oasis.opendocument.graphics-template");
                content_types.Add(".odi", "application/vnd.oasis.opendocument.image");
                content_types.Add(".odp", "application/vnd.oasis.opendocument.presentation");
                content_types.Add(".otp", "application/vnd.oasis.opendocument.presentation-template");
                content_types.Add(".ods", "application/vnd.oasis.opendocument.spreadsheet");
                content_types.Add(".ots", "application/vnd.oasis.opendocument.spreadsheet-template");
                content_types.Add(".odt", "application/vnd.oasis.opendocument.text");
                content_types.Add(".odm", "application/vnd.oasis.opendocument.text-master");
                content_types.Add(".ott", "application/vnd.oasis.opendocument.text-template");
                content_types.Add(".oth", "application/vnd.oasis.opendocument.text-web");
                content_types.Add(".cod", "application/vnd.rim.cod");
                content_types.Add(".mmf", "application/vnd.smaf");
                content_types.Add(".sdc", "application/vnd.stardivision.calc");
                content_types.Add(".sda", "application/vnd.stardivision.draw");
                content_types.Add(".sdd", "application/vnd.stardivision.impress");
                content_types.Add(".sdp", "application/vnd.stardivision.impress");
                content_types.Add(".smf", "application/vnd.stardivision.math");
                content_types.Add(".sdw", "application/vnd.stardivision.writer");
                content_types.Add(".vor", "application/vnd.stardivision.writer");
                content_types.Add(".sgl", "application/vnd.stardivision.writer-global"); 
                // Each sx/st pair maps a document type and its template type, for example .sxc to
                // the calc type and .stc to the calc template.
                content_types.Add(".sxc", "application/vnd.sun.xml.calc");
                content_types.Add(".stc", "application/vnd.sun.xml.calc.template");
                content_types.Add(".sxd", "application/vnd.sun.xml.draw");
                content_types.Add(".std", "application/vnd.sun.xml.draw.template");
                content_types.Add(".sxi", "application/vnd.sun.xml.impress");
                content_types.Add(".sti", "application/vnd.sun.xml.impress.template");
                content_types.Add(".sxm", "application/vnd.sun.xml.math");
                content_types.Add(".sxw", "application/vnd.sun.xml.writer");
                content_types.Add(".sxg", "application/vnd.sun.xml.writer.global");
                content_types.Add(".stw", "application/vnd.sun.xml.writer.template");
                content_types.Add(".sis", "application/vnd.symbian.install");
                content_types.Add(".vsd", "application/vnd.visio");
                content_types.Add(".wbxml", "application/vnd.wap.wbxml");
                content_types.Add(".wmlc", "application/vnd.wap.wmlc");
                content_types.Add(".wmlsc", "application/vnd.wap.wmlscriptc");
                // Experimental x- application types begin here. Later blocks reassign several of
                // these keys (.csh, .sh, .tcl) to text types, so their values here never reach
                // callers.
                content_types.Add(".wk", "application/x-123");
                content_types.Add(".abw", "application/x-abiword");
                content_types.Add(".dmg", "application/x-apple-diskimage");
                content_types.Add(".bcpio", "application/x-bcpio");
                content_types.Add(".torrent", "application/x-bittorrent");
                content_types.Add(".cdf", "application/x-cdf");
                content_types.Add(".vcd", "application/x-cdlink");
                content_types.Add(".pgn", "application/x-chess-pgn");
                content_types.Add(".cpio", "application/x-cpio");
                // Overwritten by the text/x-csh assignment in the text block.
                content_types.Add(".csh", "application/x-csh");
                content_types.Add(".deb", "application/x-debian-package");
                content_types.Add(".udeb", "application/x-debian-package");
                content_types.Add(".dcr", "application/x-director");
                content_types.Add(".dir", "application/x-director");
                content_types.Add(".dxr", "application/x-director");
                content_types.Add(".dms", "application/x-dms");
                content_types.Add(".wad", "application/x-doom");
                content_types.Add(".dvi", "application/x-dvi");
                content_types.Add(".flac", "application/x-flac");
                content_types.Add(".pfa", "application/x-font");
                content_types.Add(".pfb", "application/x-font");
                content_types.Add(".gsf", "application/x-font");
                content_types.Add(".pcf", "application/x-font");
                content_types.Add(".pcf.z", "application/x-font");
                content_types.Add(".mm", "application/x-freemind");
                // Replaces the application/futuresplash value added near the top, so .spl resolves
                // to application/x-futuresplash. An Add here would throw because .spl already
                // exists.
                content_types[".spl"] = "application/x-futuresplash";
                content_types.Add(".gnumeric", "application/x-gnumeric");
                content_types.Add(".sgf", "application/x-go-sgf");
                content_types.Add(".gcf", "application/x-graphing-calculator");
                content_types.Add(".gtar", "application/x-gtar");
                content_types.Add(".tgz", "application/x-gtar");
                content_types.Add(".taz", "application/x-gtar");
                content_types.Add(".hdf", "application/x-hdf");
                // Server-side script extensions map to PHP types, so FromFilename returns these
                // strings for .phtml, .pht and .php names.
                content_types.Add(".phtml", "application/x-httpd-php");
                content_types.Add(".pht", "application/x-httpd-php");
                content_types.Add(".php", "application/x-httpd-php");
                content_types.Add(".phps", "application/x-httpd-php-source");
                content_types.Add(".php3", "application/x-httpd-php3");
                content_types.Add(".php3p", "application/x-httpd-php3-preprocessed");
                content_types.Add(".php4", "application/x-httpd-php4");
                content_types.Add(".ica", "application/x-ica");
                content_types.Add(".ins", "application/x-internet-signup");
                content_types.Add(".isp", "application/x-internet-signup");
                content_types.Add(".iii", "application/x-iphone");
                content_types.Add(".iso", "application/x-iso9660-image");
                content_types.Add(".jnlp", "application/x-java-jnlp-file");
                content_types.Add(".js", "application/x-javascript");
                content_types.Add(".jmz", "application/x-jmol");
                content_types.Add(".chrt", "application/x-kchart");
                content_types.Add(".kil", "application/x-killustrator");
                content_types.Add(".skp", "application/x-koan");
                content_types.Add(".skd", "application/x-koan");
                content_types.Add(".skt", "application/x-koan");
                content_types.Add(".skm", "application/x-koan");
                content_types.Add(".kpr", "application/x-kpresenter");
                content_types.Add(".kpt", "application/x-kpresenter");
                content_types.Add(".ksp", "application/x-kspread");
                content_types.Add(".kwd", "application/x-kword");
                content_types.Add(".kwt", "application/x-kword");
                content_types.Add(".latex", "application/x-latex");
                content_types.Add(".lha", "application/x-lha");
                content_types.Add(".lzh", "application/x-lzh");
                content_types.Add(".lzx", "application/x-lzx");
                content_types.Add(".frm", "application/x-maker");
                content_types.Add(".maker", "application/x-maker");
                content_types.Add(".frame", "application/x-maker");
                content_types.Add(".fm", "application/x-maker");
                content_types.Add(".fb", "application/x-maker");
                content_types.Add(".book", "application/x-maker");
                content_types.Add(".fbdoc", "application/x-maker");
                content_types.Add(".mif", "application/x-mif");
                content_types.Add(".wmd", "application/x-ms-wmd");
                content_types.Add(".wmz", "application/x-ms-wmz");
                // Executable and library extensions share one type, so the returned string does
                // not tell an .exe from a .dll.
                content_types.Add(".com", "application/x-msdos-program");
                content_types.Add(".exe", "application/x-msdos-program");
                content_types.Add(".bat", "application/x-msdos-program");
                content_types.Add(".dll", "application/x-msdos-program");
                content_types.Add(".msi", "application/x-msi");
                content_types.Add(".nc", "application/x-netcdf");
                content_types.Add(".pac", "application/x-ns-proxy-autoconfig");
                content_types.Add(".nwc", "application/x-nwc");
                content_types.Add(".o", "application/x-object");
                content_types.Add(".oza", "application/x-oz-application");
                content_types.Add(".p7r", "application/x-pkcs7-certreqresp");
                content_types.Add(".crl", "application/x-pkcs7-crl");
                content_types.Add(".pyc", "application/x-python-code");
                content_types.Add(".pyo", "application/x-python-code");
                content_types.Add(".qtl", "application/x-quicktimeplayer");
                content_types.Add(".rpm", "application/x-redhat-package-manager");
                // Replaced by text/x-sh in the text block.
                content_types.Add(".sh", "application/x-sh");
                content_types.Add(".shar", "application/x-shar");
                content_types.Add(".swf", "application/x-shockwave-flash");
                content_types.Add(".swfl", "application/x-shockwave-flash");
                content_types.Add(".sit", "application/x-stuffit");
                content_types.Add(".sv4cpio", "application/x-sv4cpio");
                content_types.Add(".sv4crc", "application/x-sv4crc");
                content_types.Add(".tar", "application/x-tar");
                // Replaced by text/x-tcl in the text block.
                content_types.Add(".tcl", "application/x-tcl");
                content_types.Add(".gf", "application/x-tex-gf");
                content_types.Add(".pk", "application/x-tex-pk");
                content_types.Add(".texinfo", "application/x-texinfo");
                content_types.Add(".texi", "application/x-texinfo");
                // These two keys match only when the name ends in a period followed by exactly
                // that character, because that is the whole string GetExtension returns, e.g.
                // "notes.~" gives ".~".
                content_types.Add(".~", "application/x-trash");
                content_types.Add(".%", "application/x-trash");
                content_types.Add(".bak", "application/x-trash");
                content_types.Add(".old", "application/x-trash");
                content_types.Add(".sik", "application/x-trash");
                content_types.Add(".t", "application/x-troff");
                content_types.Add(".tr", "application/x-troff");
                content_types.Add(".roff", "application/x-troff");
                content_types.Add(".man", "application/x-troff-man");
                content_types.Add(".me", "application/x-troff-me");
                content_types.Add(".ms", "application/x-troff-ms");
                content_types.Add(".ustar", "application/x-ustar");
                content_types.Add(".src", "application/x-wais-source");
                content_types.Add(".wz", "application/x-wingz");
                content_types.Add(".crt", "application/x-x509-ca-cert");
                content_types.Add(".xcf", "application/x-xcf");
                content_types.Add(".fig", "application/x-xfig");
                content_types.Add(".xpi", "application/x-xpinstall");
                // Audio types begin. .m4a is grouped with the MPEG audio extensions and returns
                // audio/mpeg.
                content_types.Add(".au", "audio/basic");
                content_types.Add(".snd", "audio/basic");                
                content_types.Add(".mid", "audio/midi");
                content_types.Add(".midi", "audio/midi");
                content_types.Add(".kar", "audio/midi");
                content_types.Add(".mpga", "audio/mpeg");
                content_types.Add(".mpega", "audio/mpeg");
                content_types.Add(".mp2", "audio/mpeg");
                content_types.Add(".mp3", "audio/mpeg");
                content_types.Add(".m4a", "audio/mpeg");
                // Reassigned a few lines below to audio/x-mpegurl.
                content_types.Add(".m3u", "audio/mpegurl");
                content_types.Add(".sid", "audio/prs.sid");
                content_types.Add(".aif", "audio/x-aiff");
                content_types.Add(".aiff", "audio/x-aiff");
                content_types.Add(".aifc", "audio/x-aiff");
                content_types.Add(".gsm", "audio/x-gsm");
                // Replaces the audio/mpegurl value added above; the indexer is used because .m3u
                // already exists.
                content_types[".m3u"] = "audio/x-mpegurl";
                content_types.Add(".wma", "audio/x-ms-wma");
                content_types.Add(".wax", "audio/x-ms-wax");
                // .ra is added here and reassigned three lines below.
                content_types.Add(".ra", "audio/x-pn-realaudio");
                content_types.Add(".rm", "audio/x-pn-realaudio");
                content_types.Add(".ram", "audio/x-pn-realaudio");
                // Changes .ra only; .rm and .ram keep audio/x-pn-realaudio.
                content_types[".ra"] = "audio/x-realaudio";
                content_types.Add(".pls", "audio/x-scpls");
                content_types.Add(".sd2", "audio/x-sd2");
                content_types.Add(".wav", "audio/x-wav");
                // Chemical types follow. Several use short extensions that other programs also
                // use, so FromFilename reports names such as .dat, .cer, .chm, .inp and .gen as
                // chemical types.
                content_types.Add(".alc", "chemical/x-alchemy");
                content_types.Add(".cac", "chemical/x-cache");
                content_types.Add(".cache", "chemical/x-cache");
                content_types.Add(".csf", "chemical/x-cache-csf");
                content_types.Add(".cbin", "chemical/x-cactvs-binary");
                content_types.Add(".cascii", "chemical/x-cactvs-binary");
                content_types.Add(".ctab", "chemical/x-cactvs-binary");
                content_types.Add(".cdx", "chemical/x-cdx");
                content_types.Add(".cer", "chemical/x-cerius");
                content_types.Add(".c3d", "chemical/x-chem3d");
                content_types.Add(".chm", "chemical/x-chemdraw");
                content_types.Add(".cif", "chemical/x-cif");
                content_types.Add(".cmdf", "chemical/x-cmdf");
                content_types.Add(".cml", "chemical/x-cml");
                content_types.Add(".cpa", "chemical/x-compass");
                content_types.Add(".bsd", "chemical/x-crossfire");
                content_types.Add(".csml", "chemical/x-csml");
                content_types.Add(".csm", "chemical/x-csml");
                content_types.Add(".ctx", "chemical/x-ctx");
                content_types.Add(".cxf", "chemical/x-cxf");
                content_types.Add(".cef", "chemical/x-cxf");
                content_types.Add(".emb", "chemical/x-embl-dl-nucleotide");
                content_types.Add(".embl", "chemical/x-embl-dl-nucleotide");
                content_types.Add(".spc", "chemical/x-galactic-spc");
                content_types.Add(".inp", "chemical/x-gamess-input");
                content_types.Add(".gam", "chemical/x-gamess-input");
                content_types.Add(".gamin", "chemical/x-gamess-input");
                content_types.Add(".fch", "chemical/x-gaussian-checkpoint");
                content_types.Add(".fchk", "chemical/x-gaussian-checkpoint");
                content_types.Add(".cub", "chemical/x-gaussian-cube");
                content_types.Add(".gau", "chemical/x-gaussian-input");
                content_types.Add(".gjc", "chemical/x-gaussian-input");
                content_types.Add(".gjf", "chemical/x-gaussian-input");
                content_types.Add(".gal", "chemical/x-gaussian-log");
                content_types.Add(".gcg", "chemical/x-gcg8-sequence");
                content_types.Add(".gen", "chemical/x-genbank");
                content_types.Add(".hin", "chemical/x-hin");
                content_types.Add(".istr", "chemical/x-isostar");
                content_types.Add(".ist", "chemical/x-isostar");
                content_types.Add(".jdx", "chemical/x-jcamp-dx");
                content_types.Add(".dx", "chemical/x-jcamp-dx");
                content_types.Add(".kin", "chemical/x-kinemage");
                content_types.Add(".mcm", "chemical/x-macmolecule");
                content_types.Add(".mmd", "chemical/x-macromodel-input");
                content_types.Add(".mmod", "chemical/x-macromodel-input");
                content_types.Add(".mol", "chemical/x-mdl-molfile");
                content_types.Add(".rd", "chemical/x-mdl-rdfile");
                content_types.Add(".rxn", "chemical/x-mdl-rxnfile");
                content_types.Add(".sd", "chemical/x-mdl-sdfile");
                content_types.Add(".sdf", "chemical/x-mdl-sdfile");
                content_types.Add(".tgf", "chemical/x-mdl-tgf");
                content_types.Add(".mcif", "chemical/x-mmcif");
                content_types.Add(".mol2", "chemical/x-mol2");
                content_types.Add(".b", "chemical/x-molconn-Z");
                content_types.Add(".gpt", "chemical/x-mopac-graph");
                content_types.Add(".mop", "chemical/x-mopac-input");
                content_types.Add(".mopcrt", "chemical/x-mopac-input");
                content_types.Add(".mpc", "chemical/x-mopac-input");
                content_types.Add(".dat", "chemical/x-mopac-input");
                content_types.Add(".zmt", "chemical/x-mopac-input");
                content_types.Add(".moo", "chemical/x-mopac-out");
                content_types.Add(".mvb", "chemical/x-mopac-vib");
                // Reassigned below to chemical/x-ncbi-asn1-spec.
                content_types.Add(".asn", "chemical/x-ncbi-asn1");
                content_types.Add(".prt", "chemical/x-ncbi-asn1-ascii");
                // Reassigned below to chemical/x-pdb.
                content_types.Add(".ent", "chemical/x-ncbi-asn1-ascii");
                content_types.Add(".val", "chemical/x-ncbi-asn1-binary");
                content_types.Add(".aso", "chemical/x-ncbi-asn1-binary");
                // Replaces the chemical/x-ncbi-asn1 value from the .asn Add above.
                content_types[".asn"] = "chemical/x-ncbi-asn1-spec";                
                content_types.Add(".pdb", "chemical/x-pdb");
                // Replaces the asn1-ascii value, so .ent and .pdb both resolve to chemical/x-pdb.
                content_types[".ent"] = "chemical/x-pdb";
                content_types.Add(".ros", "chemical/x-rosdal");
                content_types.Add(".sw", "chemical/x-swissprot");
                content_types.Add(".vms", "chemical/x-vamas-iso14976");
                content_types.Add(".vmd", "chemical/x-vmd");
                content_types.Add(".xtel", "chemical/x-xtel");
                content_types.Add(".xyz", "chemical/x-xyz");
                // Image types. .jpeg, .jpg and .jpe share image/jpeg, and .bmp is reported as
                // image/x-ms-bmp.
                content_types.Add(".gif", "image/gif");
                content_types.Add(".ief", "image/ief");
                content_types.Add(".jpeg", "image/jpeg");
                content_types.Add(".jpg", "image/jpeg");
                content_types.Add(".jpe", "image/jpeg");
                content_types.Add(".pcx", "image/pcx");
                content_types.Add(".png", "image/png");
                content_types.Add(".svg", "image/svg+xml");
                content_types.Add(".svgz", "image/svg+xml");
                content_types.Add(".tiff", "image/tiff");
                content_types.Add(".tif", "image/tiff");
                content_types.Add(".djvu", "image/vnd.djvu");
                content_types.Add(".djv", "image/vnd.djvu");
                content_types.Add(".wbmp", "image/vnd.wap.wbmp");
                content_types.Add(".ras", "image/x-cmu-raster");
                content_types.Add(".cdr", "image/x-coreldraw");
                content_types.Add(".pat", "image/x-coreldrawpattern");
                content_types.Add(".cdt", "image/x-coreldrawtemplate");
                // Replaces the application/mac-compactpro value from the application block, so
                // .cpt names resolve to this image type.
                content_types[".cpt"] = "image/x-corelphotopaint";
                content_types.Add(".ico", "image/x-icon");
                content_types.Add(".art", "image/x-jg");
                content_types.Add(".jng", "image/x-jng");
                content_types.Add(".bmp", "image/x-ms-bmp");
                content_types.Add(".psd", "image/x-photoshop");
                content_types.Add(".pnm", "image/x-portable-anymap");
                content_types.Add(".pbm", "image/x-portable-bitmap");
                content_types.Add(".pgm", "image/x-portable-graymap");
                content_types.Add(".ppm", "image/x-portable-pixmap");
                content_types.Add(".rgb", "image/x-rgb");
                content_types.Add(".xbm", "image/x-xbitmap");
                content_types.Add(".xpm", "image/x-xpixmap");
                content_types.Add(".xwd", "image/x-xwindowdump");               
                // 3D model types. .wrl and .vrml are added here and reassigned at the end of the
                // constructor, so only .igs, .iges, .msh, .mesh and .silo keep the values in this
                // block.
                content_types.Add(".igs", "model/iges");
                content_types.Add(".iges", "model/iges");
                content_types.Add(".msh", "model/mesh");
                content_types.Add(".mesh", "model/mesh");
                content_types.Add(".silo", "model/mesh");
                content_types.Add(".wrl", "model/vrml");
                content_types.Add(".vrml", "model/vrml");
                // Text types. .pot maps to text/plain and .ts to text/texmacs.
                content_types.Add(".ics", "text/calendar");
                content_types.Add(".icz", "text/calendar");
                content_types.Add(".csv", "text/comma-separated-values");
                content_types.Add(".css", "text/css");
                content_types.Add(".323", "text/h323");
                content_types.Add(".html", "text/html");
                content_types.Add(".htm", "text/html");
                content_types.Add(".shtml", "text/html");
                content_types.Add(".uls", "text/iuls");
                content_types.Add(".mml", "text/mathml");
                content_types.Add(".asc", "text/plain");
                content_types.Add(".txt", "text/plain");
                content_types.Add(".text", "text/plain");
                content_types.Add(".diff", "text/plain");
                content_types.Add(".pot", "text/plain");
                content_types.Add(".rtx", "text/richtext");
                content_types.Add(".rtf", "text/rtf");
                content_types.Add(".sct", "text/scriptlet");
                content_types.Add(".wsc", "text/scriptlet");
                content_types.Add(".tm", "text/texmacs");
                content_types.Add(".ts", "text/texmacs");
                content_types.Add(".tsv", "text/tab-separated-values");
                content_types.Add(".jad", "text/vnd.sun.j2me.app-descriptor");
                content_types.Add(".wml", "text/vnd.wap.wml");
                content_types.Add(".wmls", "text/vnd.wap.wmlscript");
                content_types.Add(".bib", "text/x-bibtex");
                content_types.Add(".boo", "text/x-boo");
                // C++ header and source keys include the literal .h++ and .c++, which GetExtension
                // returns for names ending that way.
                content_types.Add(".h++", "text/x-c++hdr");
                content_types.Add(".hpp", "text/x-c++hdr");
                content_types.Add(".hxx", "text/x-c++hdr");
                content_types.Add(".hh", "text/x-c++hdr");
                content_types.Add(".c++", "text/x-c++src");
                content_types.Add(".cpp", "text/x-c++src");
                content_types.Add(".cxx", "text/x-c++src");
                content_types.Add(".cc", "text/x-c++src");
                content_types.Add(".h", "text/x-chdr");
                content_types.Add(".htc", "text/x-component");
                // Replaces application/x-csh from the x- block.
                content_types[".csh"] = "text/x-csh";
                content_types.Add(".c", "text/x-csrc");
                content_types.Add(".d", "text/x-dsrc");
                content_types.Add(".hs", "text/x-haskell");
                content_types.Add(".java", "text/x-java");
                content_types.Add(".lhs", "text/x-literate-haskell");
                content_types.Add(".moc", "text/x-moc");
                content_types.Add(".p", "text/x-pascal");
                content_types.Add(".pas", "text/x-pascal");
                content_types.Add(".gcd", "text/x-pcs-gcd");
                content_types.Add(".pl", "text/x-perl");
                content_types.Add(".pm", "text/x-perl");
                content_types.Add(".py", "text/x-python");
                content_types.Add(".etx", "text/x-setext");
                // Replaces application/x-sh from the x- block.
                content_types[".sh"] = "text/x-sh";
                // Replaces application/x-tcl from the x- block, so .tcl and .tk both return
                // text/x-tcl.
                content_types[".tcl"] = "text/x-tcl";
                content_types.Add(".tk", "text/x-tcl");
                content_types.Add(".tex", "text/x-tex");
                content_types.Add(".ltx", "text/x-tex");
                content_types.Add(".sty", "text/x-tex");
                content_types.Add(".cls", "text/x-tex");
                content_types.Add(".vcs", "text/x-vcalendar");
                content_types.Add(".vcf", "text/x-vcard");
                // Video types. .qt and .mov share video/quicktime, and the .mpeg, .mpg and .mpe
                // names share video/mpeg.
                content_types.Add(".dl", "video/dl");
                content_types.Add(".dif", "video/dv");
                content_types.Add(".dv", "video/dv");
                content_types.Add(".fli", "video/fli");
                content_types.Add(".gl", "video/gl");
                content_types.Add(".mpeg", "video/mpeg");
                content_types.Add(".mpg", "video/mpeg");
                content_types.Add(".mpe", "video/mpeg");
                content_types.Add(".mp4", "video/mp4");
                content_types.Add(".qt", "video/quicktime");
                content_types.Add(".mov", "video/quicktime");
                content_types.Add(".mxu", "video/vnd.mpegurl");
                content_types.Add(".lsf", "video/x-la-asf");
                content_types.Add(".lsx", "video/x-la-asf");
                content_types.Add(".mng", "video/x-mng");
                content_types.Add(".asf", "video/x-ms-asf");
                content_types.Add(".asx", "video/x-ms-asf");
                content_types.Add(".wm", "video/x-ms-wm");
                content_types.Add(".wmv", "video/x-ms-wmv");
                content_types.Add(".wmx", "video/x-ms-wmx");
                content_types.Add(".wvx", "video/x-ms-wvx");
                content_types.Add(".avi", "video/x-msvideo");
                content_types.Add(".movie", "video/x-sgi-movie");                
                // The last top-level x- types; .vrm is a new key here, so Add is used for it.
                content_types.Add(".ice", "x-conference/x-cooltalk");
                content_types.Add(".vrm", "x-world/x-vrml");
                // These two assignments replace the model/vrml values from the model block, so
                // .vrml, .wrl and .vrm all return x-world/x-vrml. They are the final writes, so
                // they decide what FromFilename returns.
                content_types[".vrml"] = "x-world/x-vrml";
                content_types[".wrl"] = "x-world/x-vrml";
            }
        }
        #endregion
    }
}
