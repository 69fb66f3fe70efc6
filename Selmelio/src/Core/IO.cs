/*
 * Copies, moves, deletes and compares files and folder trees, and records failures as
 * FileOperationFail objects instead of throwing. CopyTo walks a source tree recursively,
 * overwriting existing files and collecting one FileCopyFail per failed file. TryCopy, TryMove and
 * TryDelete handle single files and return a fail object whose Retry repeats the operation later.
 * CompareWith builds a DirectoryComparer, which walks two trees side by side by lower-cased name.
 * It returns a DirectoryComparison holding the files found only in the old tree and the files that
 * are new or newer in the target.
 */
using System.Linq;

namespace Selmelio.Core
{
	public static class IO
	{
		public static string FileExtension( this string localUrl )
		{
			// Gives the same extension form as FileInfoExtensions.Ext but for a path string;
			// ToLower here follows the current culture.
			return System.IO.Path.GetExtension( localUrl ).ToLower().TrimStart( '.' );
		}
		public static byte[] ReadBinary(string localUrl)
		{
			// Returns null when the file is missing.
			byte[] buffer = null;
			if( System.IO.File.Exists( localUrl ) )
				using( System.IO.FileStream fs = new System.IO.FileStream( localUrl, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
					buffer = new System.IO.BinaryReader( fs ).ReadBytes(System.Convert.ToInt32(fs.Length));
			return buffer;
		}
		public static DirectoryComparison CompareWith(this System.IO.DirectoryInfo existingDir, System.IO.DirectoryInfo newDirectory, bool includeFileDates = false)
		{
			var dc = new DirectoryComparer(existingDir, newDirectory, includeFileDates);
			return dc.Compare();
		}

		public static int CopyTo(this System.IO.DirectoryInfo source, System.IO.DirectoryInfo target, out FileCopyFail[] fails)
		{
			// A failed creation is only logged to standard output. The file copies below then fail
			// one by one and are reported in fails.
			if (!target.Exists)
			{
				try
				{
					target.Create();
				}
				catch (System.Exception ex)
				{
					System.Console.WriteLine("Failed to create directory " + target.FullName + " because " + ex.Message);
				}
			}

			int copiedFileCount = 0;
			System.Collections.Generic.List<FileCopyFail> copiedFails = new System.Collections.Generic.List<FileCopyFail>();

			// The listings are materialised before copying, so copying into a target nested inside
			// the source does not enumerate the new files during this pass, and the target folder
			// itself is not copied into itself.
			var sourceFiles = source.EnumerateFiles().ToArray();
			foreach (System.IO.FileInfo fi in sourceFiles)
			{
				var targetPath = System.IO.Path.Combine(target.FullName, fi.Name);
				try
				{
					// Existing files are overwritten, and only successful copies are counted.
					fi.CopyTo(targetPath, true);
					copiedFileCount++;
				}
				catch (System.Exception ex)
				{
					copiedFails.Add(new FileCopyFail(fi, targetPath, ex));
				}
			}
			// Trimming the trailing separator lets the comparison match an enumerated subfolder's
			// FullName, which has no trailing separator.
			foreach (System.IO.DirectoryInfo diSourceSubDir in source.EnumerateDirectories().Where(d => d.FullName != System.IO.Path.TrimEndingDirectorySeparator(target.FullName)).ToArray())
			{
				System.IO.DirectoryInfo nextTargetSubDir = new System.IO.DirectoryInfo(System.IO.Path.Combine(target.FullName, diSourceSubDir.Name));
				if (!nextTargetSubDir.Exists)
				{
					try
					{
						nextTargetSubDir.Create();
						// Refresh updates the cached Exists state. A creation failure is swallowed
						// here; the recursive call's own check then tries again and logs it.
						nextTargetSubDir.Refresh();
					}
					catch { }
				}
				// The count covers files copied across the whole subtree, and the subfolder's
				// failures are merged into this call's list.
				copiedFileCount += diSourceSubDir.CopyTo(nextTargetSubDir, out var fs);
				copiedFails.AddRange(fs);
			}
			fails = copiedFails.ToArray();
			return copiedFileCount;
		}
		public static bool TryCopy(this System.IO.FileInfo file, string targetPath, out FileCopyFail fail)
		{
			// The target's folder is created first. CopyTo then overwrites any existing target,
			// and fail stays null on success.
			FileInfoExtensions.EnsureFolderExists(new System.IO.FileInfo(targetPath));
			try
			{
				file.CopyTo(targetPath, true);
				fail = null;
				return true;
			}
			catch (System.Exception ex)
			{
				fail = new FileCopyFail(file, targetPath, ex);
				return false;
			}
		}
		public static bool TryMove(this System.IO.FileInfo file, string targetPath, out FileMoveFail fail)
		{
			// FileInfo.MoveTo(string) throws when the destination exists, so an existing target is
			// deleted first. If that delete fails, the returned FileMoveFail carries the
			// FileDeleteFail. A folder is created only when the target is absent.
			if (System.IO.File.Exists(targetPath))
			{
				if (!new System.IO.FileInfo(targetPath).TryDelete(out var deleteFail))
				{
					fail = new FileMoveFail(file, targetPath, deleteFail);
					return false;
				}
			}
			else
				FileInfoExtensions.EnsureFolderExists(new System.IO.FileInfo(targetPath));

			try
			{
				// On success, MoveTo repoints this FileInfo at targetPath.
				file.MoveTo(targetPath);
				fail = null;
				return true;
			}
			catch (System.Exception ex)
			{
				fail = new FileMoveFail(file, targetPath, ex);
				return false;
			}
		}
		public static bool TryDelete(this System.IO.FileInfo file, out FileDeleteFail fail)
		{
			try
			{
				// FileInfo.Delete does not throw for a missing file, so deleting an absent file
				// returns true.
				file.Delete();
				fail = null;
				return true;
			}
			catch (System.Exception ex)
			{
				fail = new FileDeleteFail(file, ex);
				return false;
			}
		}
	}

	/// <summary>
	/// Base class for a recorded failure, holding the operation kind, the source file and the
	/// exception. Each subclass's Retry repeats its operation once and reports whether it succeeded
	/// this time.
	/// </summary>
	public abstract class FileOperationFail
	{
		/// <summary>
		/// Delete, Move, Copy
		/// </summary>
		public abstract bool Retry();
		public FileOperationFail(FileOperations type, System.IO.FileInfo source, System.Exception ex)
		{
			this.Type = type;
			this.Source = source;
			this.Exception = ex;
		}
		public FileOperations Type { get; }
		public System.IO.FileInfo Source { get; }
		public System.Exception Exception { get; }
		public override string ToString() => $"{this.Source.FullName} failed to {this.Type.ToName()} because {this.Exception.Message}";
	}
	public class FileDeleteFail : FileOperationFail
	{
		public FileDeleteFail(System.IO.FileInfo source, System.Exception ex) : base(FileOperations.Delete, source, ex)
		{
		}
		public override bool Retry()
		{
			// A source that is already gone counts as a successful delete.
			if (!this.Source.Exists)
				return true;
			try
			{
				this.Source.Delete();
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
	public class FileCopyFail : FileOperationFail
	{
		public FileCopyFail(System.IO.FileInfo source, string target, System.Exception ex) : base(FileOperations.Copy, source, ex)
		{
			this.Target = target;
		}
		public string Target { get; }
		public override bool Retry()
		{
			// A missing source cannot be copied, so Retry returns false. Unlike TryCopy, it does
			// not create the target folder.
			if (!this.Source.Exists)
				return false;
			try
			{
				this.Source.CopyTo(this.Target, true);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
	public class FileMoveFail : FileOperationFail
	{
		public FileMoveFail(System.IO.FileInfo source, string target, System.Exception ex) : base(FileOperations.Move, source, ex)
		{
			this.Target = target;
		}
		/// <summary>
		/// Used when deleting an existing target blocked the move. The delete's exception becomes
		/// this failure's Exception, and the delete failure is kept in DeleteFail.
		/// </summary>
		public FileMoveFail(System.IO.FileInfo source, string target, FileDeleteFail deleteFail) : this(source, target, deleteFail.Exception)
		{
			this.DeleteFail = deleteFail;
		}
		public FileDeleteFail DeleteFail { get; }
		public string Target { get; }
		public override bool Retry()
		{
			if (!this.Source.Exists)
				return false;
			// Works like TryMove: the target is removed before MoveTo, and a failed delete ends
			// the retry with false.
			if (System.IO.File.Exists(this.Target))
			{
				try
				{
					System.IO.File.Delete(this.Target);
				}
				catch
				{
					return false;
				}
			}
			try
			{
				this.Source.MoveTo(this.Target);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}



	public class DirectoryComparison
	{
		public System.DateTime Date { get; }
		public System.IO.FileInfo[] ExtraFiles { get; }
		public System.IO.FileInfo[] NewFiles { get; }

		public DirectoryComparison(System.IO.FileInfo[] extraFiles, System.IO.FileInfo[] newFiles)
		{
			// Records the local time at construction, which is when the comparison finished.
			this.Date = System.DateTime.Now;
			this.ExtraFiles = extraFiles;
			this.NewFiles = newFiles;
		}
	}
	/// <summary>
	/// Holds the two roots and the date flag. Compare runs two independent recursive walks, one for
	/// each result array.
	/// </summary>
	class DirectoryComparer
	{
		System.IO.DirectoryInfo _Old { get; }
		System.IO.DirectoryInfo _Target { get; }
		private bool IncludeFileDates { get; }
		internal DirectoryComparer(System.IO.DirectoryInfo old, System.IO.DirectoryInfo target, bool includeFileDates)
		{
			this._Old = old;
			this._Target = target;
			this.IncludeFileDates = includeFileDates;
		}
		internal DirectoryComparison Compare()
		{
			return new DirectoryComparison(GetExtraFiles(), GetNewFiles());
		}
		private System.IO.FileInfo[] GetExtraFiles()
		{
			return GetExtraFiles(this._Old, this._Target);
		}
		private System.IO.FileInfo[] GetExtraFiles(System.IO.DirectoryInfo old, System.IO.DirectoryInfo target)
		{
			System.Collections.Generic.List<System.IO.FileInfo> extraFiles = new System.Collections.Generic.List<System.IO.FileInfo>();
			// Names are matched lower-cased, so the comparison ignores case. ToDictionary throws
			// ArgumentException if two entries in one folder differ only by case.
			var targetFiles = target.EnumerateFiles().ToDictionary(f => f.Name.ToLower());
			var oldFiles = old.EnumerateFiles().ToArray();
			foreach (var oldFile in oldFiles)
			{
				if (!targetFiles.ContainsKey(oldFile.Name.ToLower()))
				{
					extraFiles.Add(oldFile);
				}
			}

			var targetDirs = target.EnumerateDirectories().ToDictionary(f => f.Name.ToLower());
			var oldDirs = old.EnumerateDirectories().ToArray();
			foreach (var d in oldDirs)
			{
				// A subfolder present in both trees is compared recursively. A subfolder missing
				// from the target contributes every file beneath it.
				if (targetDirs.TryGetValue(d.Name.ToLower(), out var sharedSubDir))
					extraFiles.AddRange(GetExtraFiles(d, sharedSubDir));
				else
					extraFiles.AddRange(GetAllFilesIn(d));
			}
			return extraFiles.ToArray();
		}

		private System.IO.FileInfo[] GetNewFiles()
		{
			return GetNewFiles(this._Old, this._Target);
		}
		private System.IO.FileInfo[] GetNewFiles(System.IO.DirectoryInfo old, System.IO.DirectoryInfo target)
		{
			System.Collections.Generic.List<System.IO.FileInfo> newFiles = new System.Collections.Generic.List<System.IO.FileInfo>();
			var oldFiles = old.EnumerateFiles().ToDictionary(f => f.Name.ToLower());
			var targetFiles = target.EnumerateFiles().ToArray();
			foreach (var targetFile in targetFiles)
			{
				if (oldFiles.TryGetValue(targetFile.Name.ToLower(), out var existing))
				{
					// A file in both trees is reported only when dates are included and the target
					// copy was written later. With IncludeFileDates false, an edited file with the
					// same name is never listed.
					if (this.IncludeFileDates && targetFile.LastWriteTime > existing.LastWriteTime)
						newFiles.Add(targetFile);
				}
				else
				{
					newFiles.Add(targetFile);
				}
			}
			var oldDirs = old.EnumerateDirectories().ToDictionary(f => f.Name.ToLower());
			var targetDirs = target.EnumerateDirectories().ToArray();
			foreach (var targetDir in targetDirs)
			{
				// Works like GetExtraFiles with the roles swapped, so the results are FileInfo
				// objects from the target tree.
				if (oldDirs.TryGetValue(targetDir.Name.ToLower(), out var sameDirInOld))
					newFiles.AddRange(GetNewFiles(sameDirInOld, targetDir));
				else
					newFiles.AddRange(GetAllFilesIn(targetDir));
			}
			return newFiles.ToArray();
		}
		private System.IO.FileInfo[] GetAllFilesIn(System.IO.DirectoryInfo dir)
		{
			// Collects this folder's files first, then each subfolder's files, depth-first.
			var allFiles = dir.EnumerateFiles().ToList();
			var alldirs = dir.EnumerateDirectories().ToArray();
			foreach (var subDir in alldirs)
			{
				allFiles.AddRange(this.GetAllFilesIn(subDir));
			}
			return allFiles.ToArray();
		}
		public static bool GetInstallUtilExe(out System.IO.FileInfo exe)
		{
			// Searches %SystemRoot%\Microsoft.NET\Framework64 for folders whose names start with
			// "v4" and takes the first installutil.exe matched by IsSameAs. Which one wins depends
			// on enumeration order, and false means the root or the file was not found.
			var root = new System.IO.DirectoryInfo(System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("SystemRoot", System.EnvironmentVariableTarget.Process), @"Microsoft.NET\Framework64"));
			if (!root.Exists)
			{
				exe = null;
				return false;
			}
			exe = root.EnumerateDirectories().Where(f => f.Name.StartsWith("v4"))
								.SelectMany(f => f.EnumerateFiles())
								.FirstOrDefault(fi => fi.Name.IsSameAs("installutil.exe"));
			return exe != null;
		}
	}
}
