using System.IO;

namespace ChinhDo.Transactions
{
	/// <summary>
	/// Handlers get cancel by reference, so a value they set is seen by the code that raised the
	/// event.
	/// </summary>
	public delegate void FileEventHandler(string fileName, ref bool cancel);

	#region IFileOperations

	/// <summary>
	/// File Operations
	/// </summary>
	public interface IFileOperations
	{
		/// <summary>
		/// Append the specified contents to the end of specified file. Create file if file does not exist.
		/// </summary>
		void AppendAllText(string path, string contents);

		/// <summary>
		/// Copy a file. Overwrite existing file or not.
		/// </summary>
		void Copy(string sourceFileName, string destFileName, bool overwrite);

		/// <summary>
		/// Create the specified directory. If the directory already exists, an exception will not be thrown.
		/// </summary>
		void CreateDirectory(string path);

		/// <summary>
		/// Deletes the specified file.
		/// </summary>
		void Delete(string path);

		/// <summary>
		/// Moves a file to a new location. Will overwrite an existing file at the new location.
		/// </summary>
		void Move(string srcFileName, string destFileName);

		/// <summary>
		/// Records the content of the given file at this time. Used in rollback of Write() and Delete().
		/// </summary>
		void Snapshot(string fileName);

		/// <summary>
		/// Create a new file, write the specified contents to the file, and close the file. If the target file already exists, it is overwritten.
		/// </summary>
		void WriteAllText(string path, string contents);

	}

	#endregion

	#region IFileManager

	/// <summary>
	/// File Manager that supports transaction
	/// </summary>
	public interface IFileManager : IFileOperations
	{
		/// <summary>
		/// Is the File Manager being enrolled in a transaction?
		/// </summary>
		bool TxEnabled { get; set; }

		/// <summary>
		/// Should the File Manager ignore Delete or Write exceptions when performing a rollback? If true, 
		/// Oper will only enlist files in the transaction IF the file exists.
		/// </summary>
		bool IgnoreExceptionsInRollback { get; set; }

		bool DirectoryExists(string path);

		bool FileExists(string path);
		string GetTempFileName(string extension);
		string GetTempFileName();
	}

	#endregion
}
