// The Unity player's part: loads the scene, runs the frames at 60 a second in real time and reads
// one command a line from standard input between frames. End of input or "quit" stops it.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		var lines = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = System.Console.In.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;

		Scene.Build();
		reader.Start();
		Stopwatch clock = Stopwatch.StartNew();
		float nextCommandTime = 0;
		for (long frame = 1; ; frame++)
		{
			PlayerLoop.Step();
			if (Time.time >= nextCommandTime)
			{
				if (lines.TryTake(out string line))
				{
					float wait = Commands.Execute(line);
					if (wait < 0)
						break;
					nextCommandTime = Time.time + wait;
				}
				else if (lines.IsCompleted)
				{
					break;
				}
			}
			int ahead = (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds);
			if (ahead > 0)
				Thread.Sleep(ahead);
		}
	}
}
