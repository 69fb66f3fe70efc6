/*
 * Reads, writes and inspects files through FileInfo extensions: whole-file text or byte reads,
 * line lists, Base64, and detecting or removing the UTF-8 byte order mark. Writes first create the
 * parent folder through EnsureFolderExists. Most methods absorb failure instead of throwing.
 * Missing files yield an empty list, empty string, empty builder or null array, and write errors
 * come back as false, an error message or an AsyncResult. IsType compares against the lower-cased
 * result of Ext, the same case as the entries in AllowedFileExtensions.
 */
using System.Linq;
using System.Threading.Tasks;

namespace Selmelio.Core
{
	public static class FileInfoExtensions
	{
		public static string Ext( this System.IO.FileInfo file )
		{
			return  System.IO.Path.GetExtension( file.FullName ).ToLowerInvariant().StripStarting(".");
		}

		public static bool IsType( this System.IO.FileInfo file, string ext )
		{
			return file.Ext() == ext.ToLowerInvariant();
		}
		/// <summary>
		/// This is not an extension method. It takes a bare extension and matches it
		/// case-sensitively, so "PNG" or ".png" return false.
		/// </summary>
		public static bool IsBinary( string ext )
		{
			return ext switch
			{
				"bmp" or "jpg" or "png" or "tif" or "jpeg" or "dll" or "webp" => true,
				_ => false,
			};
		}

		public static string ToPublicUrl(this System.IO.FileInfo file, string rootFolder)
		{
			// When the Exists check of the full path against rootFolder fails, the local path is
			// returned unchanged. Otherwise the path goes through StripStarting(rootFolder), and
			// DoReplace turns backslashes into forward slashes.
			if (!file.FullName.Exists(rootFolder))
				return file.FullName;
			return file.FullName.StripStarting(rootFolder).DoReplace(@"\", "/");
		}

		public static System.Collections.Generic.List<string> ToLinesList( this System.IO.FileInfo file )
		{
			System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
			// A missing file gives an empty list. A read error is written to standard error, and
			// the lines read before it are kept.
			if( System.IO.File.Exists( file.FullName ) )
				try
				{
					using( System.IO.StreamReader sr = new System.IO.StreamReader( file.FullName ) )
						while( sr.Peek() >= 0 )
							items.Add( sr.ReadLine() );
				}
				catch( System.Exception ex )
				{
					System.Console.Error.WriteLine( @"Error reading file to lined list. " + file.FullName + @" " + ex.ToString() );
				}
			return items;
		}

		public static string FriendlySize( this System.IO.FileInfo file )
		{
			// FileInfo.Length throws when the file is missing, so that case reports "0 b", the
			// same as an empty file.
			try
			{
				return file.Length.ToFriendlySize();
			}
			catch
			{
				return @"0 b";
			}
		}
		public static System.IO.FileInfo ToFileInfo( this string path )
		{
			return new System.IO.FileInfo( path );
		}
		public static string ToBase64Encoding( this System.IO.FileInfo file )
		{
			if( !file.Exists )
				return @"";
			string ret = string.Empty;
			// The whole file is read into memory in one call. Convert.ToInt32 throws for files
			// longer than int.MaxValue bytes.
			using( System.IO.FileStream f = new System.IO.FileStream( file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
				using( System.IO.BinaryReader r = new System.IO.BinaryReader( f ) )
					ret = System.Convert.ToBase64String( r.ReadBytes( System.Convert.ToInt32( f.Length ) ) );
			return ret;
		}

		public static void StripBom( this System.IO.FileInfo file )
		{
			if( !file.Exists )
				return;
			byte[] bytes = System.IO.File.ReadAllBytes( file.FullName );
			if( bytes.Length < 3 )
				return;
			// 239, 187, 191 are the UTF-8 byte order mark. The file is rewritten without those
			// three bytes, and a failed write is ignored. Files shorter than three bytes were
			// already left alone above.
			if( bytes[ 0 ] == 239 & bytes[ 1 ] == 187 & bytes[ 2 ] == 191 )
				try
				{
					System.IO.File.WriteAllBytes( file.FullName, bytes.Skip( 3 ).ToArray() );
				}
				catch
				{
				}
		}

		public static bool ContainsBom( this System.IO.FileInfo file )
		{
			if( !file.Exists )
				return false;
			// Reads the whole file only to test its first three bytes.
			byte[] bytes = System.IO.File.ReadAllBytes( file.FullName );
			return bytes.Length > 2 && bytes[ 0 ] == 239 && bytes[ 1 ] == 187 & bytes[ 2 ] == 191;
		}

		public static byte[] ReadBinary( this System.IO.FileInfo file )
		{
			byte[] buffer = null;
			// Returns null, not an empty array, when the file does not exist.
			if( System.IO.File.Exists( file.FullName ) )
				using( System.IO.FileStream fs = new System.IO.FileStream( file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
					buffer = new System.IO.BinaryReader( fs ).ReadBytes( System.Convert.ToInt32( fs.Length ) );
			else
				return buffer;
			return buffer;
		}

		public static System.Text.StringBuilder Read( this System.IO.FileInfo file )
		{
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			if( !file.Exists )
				return str;
			try
			{
				// FileShare.Read lets other readers keep the file open. The StreamReader honours a
				// byte order mark before falling back to Encoding.Default. Any error leaves the
				// builder empty, because Append runs only after ReadToEnd finishes.
				using( System.IO.FileStream fs = new System.IO.FileStream( file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read ) )
				{
					using( System.IO.StreamReader sr = new System.IO.StreamReader( fs, System.Text.Encoding.Default ) )
					{
						str.Append( sr.ReadToEnd() );
					}
				}
			}
			catch
			{
			}
			return str;
		}

		public static bool EnsureFolderExists( this System.IO.FileInfo file )
		{
			// Returns true when the parent folder already exists or was created, and false when
			// creation failed.
			if( file.Directory.Exists )
				return true;
			try
			{
				System.IO.Directory.CreateDirectory(file.Directory.FullName);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// A single list instance is created once and shared by all callers; its entries are
		/// lower-case, matching Ext.
		/// </summary>
		public static System.Collections.Generic.List<string> AllowedFileExtensions { get; } = new System.Collections.Generic.List<string>
			{
				"7z","ai", "aiff", "asf", "avi", "bmp", "css", "csv", "doc", "docx", "docm", "eps", "fla", "flv", "gif", "gz", "gzip", "html", "ico", "jpeg", "jpg", "json", "m4a", "mid", "mov", "mp3", "mp4", "m4v", "mpc", "mpeg", "mpg", "ods", "odt", "p12", "pages", "pdd", "pdf", "png", "ppt", "pptx", "psd", "psb", "pub", "pxd", "qif", "qfx", "qt", "ram", "rar", "rm", "rmi", "rmvb", "rtf", "sdc", "sitd", "svg", "swf", "swi", "sxc", "sxw", "tar", "tgz", "tif", "tiff", "ttf", "txt", "vsd", "wav", "webm", "webp", "wma", "wmv", "xls", "xlsx", "xml", "woff", "woff2", "wps", "zip"
			};

		public static async Task<AsyncResult> WriteAsync(this System.IO.FileInfo file, string text)
		{
			// The result is ignored here. If the folder could not be made, opening the writer
			// fails and is reported through the catch. Append is false, so an existing file is
			// overwritten.
			file.EnsureFolderExists();

			try
			{
				using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(file.FullName, false, System.Text.Encoding.Default))
				{
					await outfile.WriteAsync(text);
				}
				return AsyncResult.Success;
			}
			catch (System.Exception ex)
			{
				return new AsyncResult(ex.Message);
			}
		}
		public static bool Write( this System.IO.FileInfo file, string text )
		{
			file.EnsureFolderExists();

			try
			{
				using( System.IO.StreamWriter outfile = new System.IO.StreamWriter( file.FullName, false, System.Text.Encoding.Default ) )
				{
					outfile.Write( text );
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
		public static bool Write( this System.IO.FileInfo file, byte[] bytes, out string errorMessage )
		{
			file.EnsureFolderExists();

			try
			{
				// FileMode.CreateNew throws if the file already exists, so this overload never
				// overwrites. The exception text comes back in errorMessage.
				using( System.IO.FileStream fs = new System.IO.FileStream( file.FullName, System.IO.FileMode.CreateNew ) )
				{
					fs.Write( bytes, 0, bytes.Length );
				}
				errorMessage = null;
				return true;
			}
			catch( System.Exception ex )
			{
				errorMessage = ex.Message;
				return false;
			}
		}
	}
}
