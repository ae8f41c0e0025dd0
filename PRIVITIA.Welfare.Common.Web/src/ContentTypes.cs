/*
 * Looks up a MIME content type string for a file name by its extension. The static field m_types
 * holds one Types instance, built once by its field initializer before the table is first read,
 * and the Types constructor fills a Hashtable keyed by dotted, lowercase extensions. FromFilename
 * first tries the last two extensions together, then the text after the last dot from
 * Path.GetExtension, lowercased, and returns the stored
 * value, or application/octet-stream when no key matches. A null name makes Path.GetExtension
 * return null, so the ToLower call throws a NullReferenceException. An extension assigned twice
 * keeps its last value, so the order of assignments decides results.
 */
using System;
using System.IO;
using System.Collections;

namespace PRIVITIA.Welfare.Common.Web {
	/// <summary>
	/// This class acts as a singleton to the MIME content types based on filename.
	/// </summary>
	public class ContentTypes {
    /// <summary>
    /// Find the content type based on a filename.
    /// </summary>
    /// <param name="filename">Filename or path to get information about</param>
    /// <returns>Content type string</returns>
    public static string FromFilename(string filename) {
      //Get the extension of the file
      string ext = Path.GetExtension(filename);
      //Two-part extension such as .pcf.z
      string ext2 = (Path.GetExtension(Path.GetFileNameWithoutExtension(filename)) + ext).ToLower();
      if (m_types.content_types.Contains(ext2)) {
        return m_types.content_types[ext2].ToString();
      }
      //Make sure it is in our table
      if (m_types.content_types.Contains(ext.ToLower())) {
        //Return the content type
        return m_types.content_types[ext.ToLower()].ToString();
      } else {
        //Default to 'application/octet-stream' (indicates binary data)
        return "application/octet-stream";
      }
    }

    /// <summary>
    /// Container for the singleton class
    /// </summary>
    static Types m_types = new Types();

  /// <summary>
  /// The actual singleton class that supports 'ContentTypes' class
  /// </summary>
  private class Types
  {
    /// <summary>
    /// Container for mappings between content types and extensions
    /// </summary>
    public Hashtable content_types = new Hashtable();

    /// <summary>
    /// Constructs a new instance of this singleton
    /// </summary>
    public Types()
    {
      //application
      content_types[".ez"] = "application/andrew-inset";
      // Every key is written with its leading dot and in lowercase because FromFilename compares
      // against the Path.GetExtension result, which includes the dot, after calling ToLower; a key
      // added without the dot or with capital letters would not be found by that lookup.
      content_types[".cu"] = "application/cu-seeme";
      content_types[".tsp"] = "application/dsptype";
      // This value for .spl does not last: the key is assigned again further down as
      // application/x-futuresplash, and since the Hashtable indexer replaces an existing entry,
      // FromFilename("intro.spl") returns that later value.
      content_types[".spl"] = "application/futuresplash";
      content_types[".hta"] = "application/hta";
      content_types[".jar"] = "application/java-archive";
      content_types[".ser"] = "application/java-serialized-object";
      content_types[".class"] = "application/java-vm";
      content_types[".hqx"] = "application/mac-binhex40";
      // .cpt is reassigned in the image group to image/x-corelphotopaint, so lookups of this
      // extension return the image type rather than this one.
      content_types[".cpt"] = "application/mac-compactpro";
      content_types[".nb"] = "application/mathematica";
      content_types[".mdb"] = "application/msaccess";
      // Several keys may share one value, as .doc and .dot do here; the table maps extensions to
      // types only, so it cannot turn a type back into a single extension.
      content_types[".doc"] = "application/msword";
      content_types[".dot"] = "application/msword";
      // .bin is mapped to the same string FromFilename returns for unknown extensions, so a caller
      // receiving application/octet-stream cannot tell whether the extension was listed or not.
      content_types[".bin"] = "application/octet-stream";
      content_types[".oda"] = "application/oda";
      content_types[".ogg"] = "application/ogg";
      // Example: for "Report.PDF", Path.GetExtension gives ".PDF", ToLower gives ".pdf", this key
      // is found and application/pdf is returned; any directory part of a path plays no role in
      // the result.
      content_types[".pdf"] = "application/pdf";
      content_types[".key"] = "application/pgp-keys";
      content_types[".pgp"] = "application/pgp-signature";
      content_types[".prf"] = "application/pics-rules";
      content_types[".ps"] = "application/postscript";
      content_types[".ai"] = "application/postscript";
      content_types[".eps"] = "application/postscript";
      content_types[".rar"] = "application/rar";
      content_types[".rdf"] = "application/rdf+xml";
      content_types[".rss"] = "application/rss+xml";
      content_types[".smi"] = "application/smil";
      content_types[".smil"] = "application/smil";
      content_types[".wpd"] = "application/wordperfect";
      content_types[".wp5"] = "application/wordperfect5.1";
      content_types[".xhtml"] = "application/xhtml+xml";
      content_types[".xht"] = "application/xhtml+xml";
      content_types[".xml"] = "application/xml";
      content_types[".xsl"] = "application/xml";
      // Callers that compare the result for zip archives must expect exactly
      // application/x-zip-compressed, the value stored for .zip.
      content_types[".zip"] = "application/x-zip-compressed";

      content_types[".cdy"] = "application/vnd.cinderella";
      //Mozilla
      content_types[".xul"] = "application/vnd.mozilla.xul+xml";
      //MS Excel
      content_types[".xls"] = "application/vnd.ms-excel";
      // Only the text after the last dot is compared, so .xls, .xlb and .xlt are separate exact
      // keys; none of them matches a longer extension such as .xlsx, which has its own entry
      // below.
      content_types[".xlb"] = "application/vnd.ms-excel";
      content_types[".xlt"] = "application/vnd.ms-excel";
      content_types[".cat"] = "application/vnd.ms-pki.seccat";
      content_types[".stl"] = "application/vnd.ms-pki.stl";
      //MS PowerPoint
      content_types[".ppt"] = "application/vnd.ms-powerpoint";
      content_types[".pps"] = "application/vnd.ms-powerpoint";
      ////////OpenDocuments - OpenOffice 2
      content_types[".odc"] = "application/vnd.oasis.opendocument.chart";
      // Each OpenDocument extension gets its own subtype, and the template extensions (.otg, .otp,
      // .ots, .ott) differ from their documents only by the -template suffix of the value.
      content_types[".odb"] = "application/vnd.oasis.opendocument.database";
      content_types[".odf"] = "application/vnd.oasis.opendocument.formula";
      content_types[".odg"] = "application/vnd.oasis.opendocument.graphics";
      content_types[".otg"] = "application/vnd.oasis.opendocument.graphics-template";
      content_types[".odi"] = "application/vnd.oasis.opendocument.image";
      content_types[".odp"] = "application/vnd.oasis.opendocument.presentation";
      content_types[".otp"] = "application/vnd.oasis.opendocument.presentation-template";
      content_types[".ods"] = "application/vnd.oasis.opendocument.spreadsheet";
      content_types[".ots"] = "application/vnd.oasis.opendocument.spreadsheet-template";
      content_types[".odt"] = "application/vnd.oasis.opendocument.text";
      content_types[".odm"] = "application/vnd.oasis.opendocument.text-master";
      content_types[".ott"] = "application/vnd.oasis.opendocument.text-template";
      content_types[".oth"] = "application/vnd.oasis.opendocument.text-web";
      //RIM
      content_types[".cod"] = "application/vnd.rim.cod";
      content_types[".mmf"] = "application/vnd.smaf";
      ////////SUN Office
      content_types[".sdc"] = "application/vnd.stardivision.calc";
      content_types[".sda"] = "application/vnd.stardivision.draw";
      content_types[".sdd"] = "application/vnd.stardivision.impress";
      // .sdd and .sdp both lead to the same impress type, just as .sdw and .vor share the writer
      // type a few lines down.
      content_types[".sdp"] = "application/vnd.stardivision.impress";
      content_types[".smf"] = "application/vnd.stardivision.math";
      content_types[".sdw"] = "application/vnd.stardivision.writer";
      content_types[".vor"] = "application/vnd.stardivision.writer";
      content_types[".sgl"] = "application/vnd.stardivision.writer-global";
      content_types[".sxc"] = "application/vnd.sun.xml.calc";
      content_types[".stc"] = "application/vnd.sun.xml.calc.template";
      content_types[".sxd"] = "application/vnd.sun.xml.draw";
      content_types[".std"] = "application/vnd.sun.xml.draw.template";
      content_types[".sxi"] = "application/vnd.sun.xml.impress";
      content_types[".sti"] = "application/vnd.sun.xml.impress.template";
      content_types[".sxm"] = "application/vnd.sun.xml.math";
      content_types[".sxw"] = "application/vnd.sun.xml.writer";
      content_types[".sxg"] = "application/vnd.sun.xml.writer.global";
      content_types[".stw"] = "application/vnd.sun.xml.writer.template";

      content_types[".sis"] = "application/vnd.symbian.install";
      content_types[".vsd"] = "application/vnd.visio";
    
      //MS Xml
      content_types[".docm"] = "application/vnd.ms-word.document.macroEnabled.12";
      // Path.GetExtension returns everything after the last dot, so "letter.docx" yields ".docx"
      // and finds this entry, not the .doc entry above; keys are matched whole, never by prefix.
      content_types[".docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
      content_types[".dotm"] = "application/vnd.ms-word.template.macroEnabled.12";
      content_types[".dotx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.template";
      content_types[".potm"] = "application/vnd.ms-powerpoint.template.macroEnabled.12";
      content_types[".potx"] = "application/vnd.openxmlformats-officedocument.presentationml.template";
      content_types[".ppam"] = "application/vnd.ms-powerpoint.addin.macroEnabled.12";
      content_types[".ppsm"] = "application/vnd.ms-powerpoint.slideshow.macroEnabled.12";
      content_types[".ppsx"] = "application/vnd.openxmlformats-officedocument.presentationml.slideshow";
      content_types[".pptm"] = "application/vnd.ms-powerpoint.presentation.macroEnabled.12";
      content_types[".pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
      content_types[".xlam"] = "application/vnd.ms-excel.addin.macroEnabled.12";
      content_types[".xlsb"] = "application/vnd.ms-excel.sheet.binary.macroEnabled.12";
      content_types[".xlsm"] = "application/vnd.ms-excel.sheet.macroEnabled.12";
      content_types[".xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
      content_types[".xltm"] = "application/vnd.ms-excel.template.macroEnabled.12";
      content_types[".xltx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.template";

      content_types[".wbxml"] = "application/vnd.wap.wbxml";
      content_types[".wmlc"] = "application/vnd.wap.wmlc";
      content_types[".wmlsc"] = "application/vnd.wap.wmlscriptc";
      content_types[".wk"] = "application/x-123";
      content_types[".abw"] = "application/x-abiword";
      content_types[".dmg"] = "application/x-apple-diskimage";
      content_types[".bcpio"] = "application/x-bcpio";
      content_types[".torrent"] = "application/x-bittorrent";
      content_types[".cdf"] = "application/x-cdf";
      content_types[".vcd"] = "application/x-cdlink";
      content_types[".pgn"] = "application/x-chess-pgn";
      content_types[".cpio"] = "application/x-cpio";
      // .csh is assigned again in the text group as text/x-csh, which replaces this value, so
      // FromFilename returns text/x-csh for .csh files.
      content_types[".csh"] = "application/x-csh";
      content_types[".deb"] = "application/x-debian-package";
      content_types[".udeb"] = "application/x-debian-package";
      content_types[".dcr"] = "application/x-director";
      content_types[".dir"] = "application/x-director";
      content_types[".dxr"] = "application/x-director";
      content_types[".dms"] = "application/x-dms";
      content_types[".wad"] = "application/x-doom";
      content_types[".dvi"] = "application/x-dvi";
      content_types[".flac"] = "application/x-flac";
      content_types[".pfa"] = "application/x-font";
      content_types[".pfb"] = "application/x-font";
      content_types[".gsf"] = "application/x-font";
      content_types[".pcf"] = "application/x-font";
      content_types[".pcf.z"] = "application/x-font";
      content_types[".mm"] = "application/x-freemind";
      // This second assignment to .spl overwrites the application/futuresplash value set earlier,
      // so application/x-futuresplash is what .spl lookups return.
      content_types[".spl"] = "application/x-futuresplash";
      content_types[".gnumeric"] = "application/x-gnumeric";
      content_types[".sgf"] = "application/x-go-sgf";
      content_types[".gcf"] = "application/x-graphing-calculator";
      content_types[".gtar"] = "application/x-gtar";
      // Only the final extension is looked up, so "backup.tgz" matches here but "backup.tar.gz"
      // gives ".gz", which is not a key, and falls back to application/octet-stream.
      content_types[".tgz"] = "application/x-gtar";
      content_types[".taz"] = "application/x-gtar";
      content_types[".hdf"] = "application/x-hdf";
      content_types[".phtml"] = "application/x-httpd-php";
      content_types[".pht"] = "application/x-httpd-php";
      content_types[".php"] = "application/x-httpd-php";
      content_types[".phps"] = "application/x-httpd-php-source";
      content_types[".php3"] = "application/x-httpd-php3";
      content_types[".php3p"] = "application/x-httpd-php3-preprocessed";
      content_types[".php4"] = "application/x-httpd-php4";
      content_types[".ica"] = "application/x-ica";
      content_types[".ins"] = "application/x-internet-signup";
      content_types[".isp"] = "application/x-internet-signup";
      content_types[".iii"] = "application/x-iphone";
      content_types[".iso"] = "application/x-iso9660-image";
      content_types[".jnlp"] = "application/x-java-jnlp-file";
      content_types[".js"] = "application/x-javascript";
      content_types[".jmz"] = "application/x-jmol";
      content_types[".chrt"] = "application/x-kchart";
      content_types[".kil"] = "application/x-killustrator";
      content_types[".skp"] = "application/x-koan";
      content_types[".skd"] = "application/x-koan";
      content_types[".skt"] = "application/x-koan";
      content_types[".skm"] = "application/x-koan";
      content_types[".kpr"] = "application/x-kpresenter";
      content_types[".kpt"] = "application/x-kpresenter";
      content_types[".ksp"] = "application/x-kspread";
      content_types[".kwd"] = "application/x-kword";
      content_types[".kwt"] = "application/x-kword";
      content_types[".latex"] = "application/x-latex";
      content_types[".lha"] = "application/x-lha";
      content_types[".lzh"] = "application/x-lzh";
      content_types[".lzx"] = "application/x-lzx";
      content_types[".frm"] = "application/x-maker";
      content_types[".maker"] = "application/x-maker";
      content_types[".frame"] = "application/x-maker";
      content_types[".fm"] = "application/x-maker";
      content_types[".fb"] = "application/x-maker";
      content_types[".book"] = "application/x-maker";
      content_types[".fbdoc"] = "application/x-maker";
      content_types[".mif"] = "application/x-mif";
      content_types[".wmd"] = "application/x-ms-wmd";
      content_types[".wmz"] = "application/x-ms-wmz";
      content_types[".com"] = "application/x-msdos-program";
      // The type is chosen from the name alone; FromFilename never opens the file, so a file named
      // report.exe gets application/x-msdos-program whatever its contents.
      content_types[".exe"] = "application/x-msdos-program";
      content_types[".bat"] = "application/x-msdos-program";
      content_types[".dll"] = "application/x-msdos-program";
      content_types[".msi"] = "application/x-msi";
      content_types[".nc"] = "application/x-netcdf";
      content_types[".pac"] = "application/x-ns-proxy-autoconfig";
      content_types[".nwc"] = "application/x-nwc";
      content_types[".o"] = "application/x-object";
      content_types[".oza"] = "application/x-oz-application";
      content_types[".p7r"] = "application/x-pkcs7-certreqresp";
      content_types[".crl"] = "application/x-pkcs7-crl";
      content_types[".pyc"] = "application/x-python-code";
      content_types[".pyo"] = "application/x-python-code";
      content_types[".qtl"] = "application/x-quicktimeplayer";
      content_types[".rpm"] = "application/x-redhat-package-manager";
      // .sh is overwritten in the text group with text/x-sh, so this application/x-sh value is
      // never what FromFilename returns.
      content_types[".sh"] = "application/x-sh";
      content_types[".shar"] = "application/x-shar";
      content_types[".swf"] = "application/x-shockwave-flash";
      content_types[".swfl"] = "application/x-shockwave-flash";
      content_types[".sit"] = "application/x-stuffit";
      content_types[".sv4cpio"] = "application/x-sv4cpio";
      content_types[".sv4crc"] = "application/x-sv4crc";
      content_types[".tar"] = "application/x-tar";
      // .tcl is likewise reassigned later to text/x-tcl, which is the value lookups return.
      content_types[".tcl"] = "application/x-tcl";
      content_types[".gf"] = "application/x-tex-gf";
      content_types[".pk"] = "application/x-tex-pk";
      content_types[".texinfo"] = "application/x-texinfo";
      content_types[".texi"] = "application/x-texinfo";
      // Keys need not be letters: Path.GetExtension of "notes.~" returns ".~", which matches this
      // key as plainly as any other string, and the same holds for ".%".
      content_types[".~"] = "application/x-trash";
      content_types[".%"] = "application/x-trash";
      content_types[".bak"] = "application/x-trash";
      content_types[".old"] = "application/x-trash";
      content_types[".sik"] = "application/x-trash";
      content_types[".t"] = "application/x-troff";
      content_types[".tr"] = "application/x-troff";
      content_types[".roff"] = "application/x-troff";
      content_types[".man"] = "application/x-troff-man";
      content_types[".me"] = "application/x-troff-me";
      content_types[".ms"] = "application/x-troff-ms";
      content_types[".ustar"] = "application/x-ustar";
      content_types[".src"] = "application/x-wais-source";
      content_types[".wz"] = "application/x-wingz";
      content_types[".crt"] = "application/x-x509-ca-cert";
      content_types[".xcf"] = "application/x-xcf";
      content_types[".fig"] = "application/x-xfig";
      content_types[".xpi"] = "application/x-xpinstall";
      
      //audo 
      content_types[".au"] = "audio/basic";
      // Audio entries are assigned after the application group, so any extension they repeat from
      // above takes the audio value; .m3u and .ra are each assigned twice within this group
      // itself.
      content_types[".snd"] = "audio/basic";
      content_types[".mid"] = "audio/midi";
      content_types[".midi"] = "audio/midi";
      content_types[".kar"] = "audio/midi";
      content_types[".mpga"] = "audio/mpeg";
      content_types[".mpega"] = "audio/mpeg";
      content_types[".mp2"] = "audio/mpeg";
      content_types[".mp3"] = "audio/mpeg";
      content_types[".m4a"] = "audio/mpeg";
      // This .m3u value is replaced a few lines down by audio/x-mpegurl, the one FromFilename
      // returns.
      content_types[".m3u"] = "audio/mpegurl";
      content_types[".sid"] = "audio/prs.sid";
      content_types[".aif"] = "audio/x-aiff";
      content_types[".aiff"] = "audio/x-aiff";
      content_types[".aifc"] = "audio/x-aiff";
      content_types[".gsm"] = "audio/x-gsm";
      content_types[".m3u"] = "audio/x-mpegurl";
      content_types[".wma"] = "audio/x-ms-wma";
      content_types[".wax"] = "audio/x-ms-wax";
      // .ra is assigned again below as audio/x-realaudio, which replaces this value, while .rm and
      // .ram keep audio/x-pn-realaudio.
      content_types[".ra"] = "audio/x-pn-realaudio";
      content_types[".rm"] = "audio/x-pn-realaudio";
      content_types[".ram"] = "audio/x-pn-realaudio";
      content_types[".ra"] = "audio/x-realaudio";
      content_types[".pls"] = "audio/x-scpls";
      content_types[".sd2"] = "audio/x-sd2";
      content_types[".wav"] = "audio/x-wav";
      
      //chemical
      content_types[".alc"] = "chemical/x-alchemy";
      // Chemical entries use the chemical top-level type, and any file name with one of these
      // extensions gets that type, whatever program produced it.
      content_types[".cac"] = "chemical/x-cache";
      content_types[".cache"] = "chemical/x-cache";
      content_types[".csf"] = "chemical/x-cache-csf";
      content_types[".cbin"] = "chemical/x-cactvs-binary";
      content_types[".cascii"] = "chemical/x-cactvs-binary";
      content_types[".ctab"] = "chemical/x-cactvs-binary";
      content_types[".cdx"] = "chemical/x-cdx";
      content_types[".cer"] = "chemical/x-cerius";
      content_types[".c3d"] = "chemical/x-chem3d";
      content_types[".chm"] = "chemical/x-chemdraw";
      content_types[".cif"] = "chemical/x-cif";
      content_types[".cmdf"] = "chemical/x-cmdf";
      content_types[".cml"] = "chemical/x-cml";
      content_types[".cpa"] = "chemical/x-compass";
      content_types[".bsd"] = "chemical/x-crossfire";
      content_types[".csml"] = "chemical/x-csml";
      content_types[".csm"] = "chemical/x-csml";
      content_types[".ctx"] = "chemical/x-ctx";
      content_types[".cxf"] = "chemical/x-cxf";
      content_types[".cef"] = "chemical/x-cxf";
      content_types[".emb"] = "chemical/x-embl-dl-nucleotide";
      content_types[".embl"] = "chemical/x-embl-dl-nucleotide";
      content_types[".spc"] = "chemical/x-galactic-spc";
      content_types[".inp"] = "chemical/x-gamess-input";
      content_types[".gam"] = "chemical/x-gamess-input";
      content_types[".gamin"] = "chemical/x-gamess-input";
      content_types[".fch"] = "chemical/x-gaussian-checkpoint";
      content_types[".fchk"] = "chemical/x-gaussian-checkpoint";
      content_types[".cub"] = "chemical/x-gaussian-cube";
      content_types[".gau"] = "chemical/x-gaussian-input";
      content_types[".gjc"] = "chemical/x-gaussian-input";
      content_types[".gjf"] = "chemical/x-gaussian-input";
      content_types[".gal"] = "chemical/x-gaussian-log";
      content_types[".gcg"] = "chemical/x-gcg8-sequence";
      content_types[".gen"] = "chemical/x-genbank";
      content_types[".hin"] = "chemical/x-hin";
      content_types[".istr"] = "chemical/x-isostar";
      content_types[".ist"] = "chemical/x-isostar";
      content_types[".jdx"] = "chemical/x-jcamp-dx";
      content_types[".dx"] = "chemical/x-jcamp-dx";
      content_types[".kin"] = "chemical/x-kinemage";
      content_types[".mcm"] = "chemical/x-macmolecule";
      content_types[".mmd"] = "chemical/x-macromodel-input";
      content_types[".mmod"] = "chemical/x-macromodel-input";
      content_types[".mol"] = "chemical/x-mdl-molfile";
      content_types[".rd"] = "chemical/x-mdl-rdfile";
      content_types[".rxn"] = "chemical/x-mdl-rxnfile";
      content_types[".sd"] = "chemical/x-mdl-sdfile";
      content_types[".sdf"] = "chemical/x-mdl-sdfile";
      content_types[".tgf"] = "chemical/x-mdl-tgf";
      content_types[".mcif"] = "chemical/x-mmcif";
      content_types[".mol2"] = "chemical/x-mol2";
      content_types[".b"] = "chemical/x-molconn-Z";
      content_types[".gpt"] = "chemical/x-mopac-graph";
      content_types[".mop"] = "chemical/x-mopac-input";
      content_types[".mopcrt"] = "chemical/x-mopac-input";
      content_types[".mpc"] = "chemical/x-mopac-input";
      // .dat is a generic suffix, yet every .dat file name resolves to chemical/x-mopac-input
      // through this entry.
      content_types[".dat"] = "chemical/x-mopac-input";
      content_types[".zmt"] = "chemical/x-mopac-input";
      content_types[".moo"] = "chemical/x-mopac-out";
      content_types[".mvb"] = "chemical/x-mopac-vib";
      // .asn is reassigned a few lines down to chemical/x-ncbi-asn1-spec, which is the value
      // lookups return.
      content_types[".asn"] = "chemical/x-ncbi-asn1";
      content_types[".prt"] = "chemical/x-ncbi-asn1-ascii";
      // .ent is reassigned below to chemical/x-pdb, so this ascii value never reaches callers.
      content_types[".ent"] = "chemical/x-ncbi-asn1-ascii";
      content_types[".val"] = "chemical/x-ncbi-asn1-binary";
      content_types[".aso"] = "chemical/x-ncbi-asn1-binary";
      content_types[".asn"] = "chemical/x-ncbi-asn1-spec";
      content_types[".pdb"] = "chemical/x-pdb";
      content_types[".ent"] = "chemical/x-pdb";
      content_types[".ros"] = "chemical/x-rosdal";
      content_types[".sw"] = "chemical/x-swissprot";
      content_types[".vms"] = "chemical/x-vamas-iso14976";
      content_types[".vmd"] = "chemical/x-vmd";
      content_types[".xtel"] = "chemical/x-xtel";
      content_types[".xyz"] = "chemical/x-xyz";

      // Three spellings, .jpeg, .jpg and .jpe, all return image/jpeg.
      content_types[".gif"] = "image/gif";
      content_types[".ief"] = "image/ief";
      content_types[".jpeg"] = "image/jpeg";
      content_types[".jpg"] = "image/jpeg";
      content_types[".jpe"] = "image/jpeg";
      content_types[".pcx"] = "image/pcx";
      content_types[".png"] = "image/png";
      content_types[".svg"] = "image/svg+xml";
      content_types[".svgz"] = "image/svg+xml";
      content_types[".tiff"] = "image/tiff";
      content_types[".tif"] = "image/tiff";
      content_types[".djvu"] = "image/vnd.djvu";
      content_types[".djv"] = "image/vnd.djvu";
      content_types[".wbmp"] = "image/vnd.wap.wbmp";
      content_types[".ras"] = "image/x-cmu-raster";
      content_types[".cdr"] = "image/x-coreldraw";
      content_types[".pat"] = "image/x-coreldrawpattern";
      content_types[".cdt"] = "image/x-coreldrawtemplate";
      // This replaces the earlier application/mac-compactpro value for .cpt; being later in the
      // constructor, image/x-corelphotopaint is what .cpt lookups return.
      content_types[".cpt"] = "image/x-corelphotopaint";
      content_types[".ico"] = "image/x-icon";
      content_types[".art"] = "image/x-jg";
      content_types[".jng"] = "image/x-jng";
      content_types[".bmp"] = "image/bmp";
      content_types[".psd"] = "image/x-photoshop";
      content_types[".pnm"] = "image/x-portable-anymap";
      content_types[".pbm"] = "image/x-portable-bitmap";
      content_types[".pgm"] = "image/x-portable-graymap";
      content_types[".ppm"] = "image/x-portable-pixmap";
      content_types[".rgb"] = "image/x-rgb";
      content_types[".xbm"] = "image/x-xbitmap";
      content_types[".xpm"] = "image/x-xpixmap";
      content_types[".xwd"] = "image/x-xwindowdump";
      //Model
      content_types[".igs"] = "model/iges";
      content_types[".iges"] = "model/iges";
      content_types[".msh"] = "model/mesh";
      content_types[".mesh"] = "model/mesh";
      content_types[".silo"] = "model/mesh";
      // .wrl and .vrml are assigned model/vrml here but again in the final group as
      // x-world/x-vrml, so the model value is replaced for both.
      content_types[".wrl"] = "model/vrml";
      content_types[".vrml"] = "model/vrml";
      //Text
      content_types[".ics"] = "text/calendar";
      content_types[".icz"] = "text/calendar";
      content_types[".csv"] = "text/comma-separated-values";
      content_types[".css"] = "text/css";
      // Keys may start with a digit; "call.323" yields ".323" and matches this entry.
      content_types[".323"] = "text/h323";
      content_types[".html"] = "text/html";
      content_types[".htm"] = "text/html";
      content_types[".shtml"] = "text/html";
      content_types[".uls"] = "text/iuls";
      content_types[".mml"] = "text/mathml";
      content_types[".asc"] = "text/plain";
      content_types[".txt"] = "text/plain";
      content_types[".text"] = "text/plain";
      content_types[".diff"] = "text/plain";
      // .pot is text/plain and stays apart from the .potx and .potm keys above, because matching
      // is by the whole extension.
      content_types[".pot"] = "text/plain";
      content_types[".rtx"] = "text/richtext";
      content_types[".rtf"] = "text/rtf";
      content_types[".sct"] = "text/scriptlet";
      content_types[".wsc"] = "text/scriptlet";
      content_types[".tm"] = "text/texmacs";
      content_types[".ts"] = "text/texmacs";
      content_types[".tsv"] = "text/tab-separated-values";
      content_types[".jad"] = "text/vnd.sun.j2me.app-descriptor";
      content_types[".wml"] = "text/vnd.wap.wml";
      content_types[".wmls"] = "text/vnd.wap.wmlscript";
      content_types[".bib"] = "text/x-bibtex";
      content_types[".boo"] = "text/x-boo";
      // Hashtable compares keys as plain strings, so the plus signs in .h++ and .c++ have no
      // special meaning; "list.H++" lowercases to ".h++" and matches.
      content_types[".h++"] = "text/x-c++hdr";
      content_types[".hpp"] = "text/x-c++hdr";
      content_types[".hxx"] = "text/x-c++hdr";
      content_types[".hh"] = "text/x-c++hdr";
      content_types[".c++"] = "text/x-c++src";
      content_types[".cpp"] = "text/x-c++src";
      content_types[".cxx"] = "text/x-c++src";
      content_types[".cc"] = "text/x-c++src";
      content_types[".h"] = "text/x-chdr";
      content_types[".htc"] = "text/x-component";
      content_types[".csh"] = "text/x-csh";
      content_types[".c"] = "text/x-csrc";
      content_types[".d"] = "text/x-dsrc";
      content_types[".hs"] = "text/x-haskell";
      content_types[".java"] = "text/x-java";
      content_types[".lhs"] = "text/x-literate-haskell";
      content_types[".moc"] = "text/x-moc";
      content_types[".p"] = "text/x-pascal";
      content_types[".pas"] = "text/x-pascal";
      content_types[".gcd"] = "text/x-pcs-gcd";
      content_types[".pl"] = "text/x-perl";
      content_types[".pm"] = "text/x-perl";
      content_types[".py"] = "text/x-python";
      content_types[".etx"] = "text/x-setext";
      // These text values are what .sh and .tcl lookups return, since they are assigned after the
      // application entries for the same keys.
      content_types[".sh"] = "text/x-sh";
      content_types[".tcl"] = "text/x-tcl";
      content_types[".tk"] = "text/x-tcl";
      content_types[".tex"] = "text/x-tex";
      content_types[".ltx"] = "text/x-tex";
      content_types[".sty"] = "text/x-tex";
      content_types[".cls"] = "text/x-tex";
      content_types[".vcs"] = "text/x-vcalendar";
      content_types[".vcf"] = "text/x-vcard";
      //Video
      content_types[".dl"] = "video/dl";
      content_types[".dif"] = "video/dv";
      content_types[".dv"] = "video/dv";
      content_types[".fli"] = "video/fli";
      content_types[".gl"] = "video/gl";
      content_types[".mpeg"] = "video/mpeg";
      content_types[".mpg"] = "video/mpeg";
      content_types[".mpe"] = "video/mpeg";
      // .mp4 is video/mp4 while .m4a in the audio group is audio/mpeg; each extension is looked up
      // on its own.
      content_types[".mp4"] = "video/mp4";
      content_types[".qt"] = "video/quicktime";
      content_types[".mov"] = "video/quicktime";
      content_types[".mxu"] = "video/vnd.mpegurl";
      content_types[".lsf"] = "video/x-la-asf";
      content_types[".lsx"] = "video/x-la-asf";
      content_types[".mng"] = "video/x-mng";
      content_types[".asf"] = "video/x-ms-asf";
      content_types[".asx"] = "video/x-ms-asf";
      content_types[".wm"] = "video/x-ms-wm";
      content_types[".wmv"] = "video/x-ms-wmv";
      content_types[".wmx"] = "video/x-ms-wmx";
      content_types[".wvx"] = "video/x-ms-wvx";
      content_types[".avi"] = "video/x-msvideo";
      // Key length has no effect on matching, since the whole lowercased extension must equal a
      // key exactly.
      content_types[".movie"] = "video/x-sgi-movie";
      //X
      content_types[".ice"] = "x-conference/x-cooltalk";
      // This last group runs at the end of the constructor, so its values win for any key assigned
      // earlier: .vrml and .wrl return x-world/x-vrml instead of the model/vrml set above.
      content_types[".vrm"] = "x-world/x-vrml";
      content_types[".vrml"] = "x-world/x-vrml";
      content_types[".wrl"] = "x-world/x-vrml";
    }
  }
  }
}
