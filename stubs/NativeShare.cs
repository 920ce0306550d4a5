// Stand-in for the NativeShare plug-in: the system share sheet. Share prints "share <file>".
using System;

public class NativeShare
{
	private string file;

	public NativeShare AddFile(string filePath, string mime)
	{
		file = filePath;
		return this;
	}

	public void Share()
	{
		Console.WriteLine("share " + file);
	}
}
