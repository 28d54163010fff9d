namespace Rebex.Net
{
	/// <summary>
	/// Operations that <see cref="Ftp"/> runs asynchronously. Each member's name is the name of
	/// the public Ftp method the worker thread calls.
	/// </summary>
	internal enum FtpMethod
	{
		AppendFile,
		ChangeDirectory,
		Connect,
		CreateDirectory,
		DeleteFile,
		Disconnect,
		GetCurrentDirectory,
		GetFile,
		GetFileDateTime,
		GetFileLength,
		GetList,
		GetNameList,
		GetRawList,
		GetSystemName,
		KeepAlive,
		Login,
		Logoff,
		PutFile,
		PutUniqueFile,
		ReadResponse,
		Reinitialize,
		RemoveDirectory,
		Rename,
		SendCommand,
		SetTransferType,
		Site
	}
}
