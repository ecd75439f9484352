using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quarivel.Shared.Info {
	// Fake out like a logger so that it can be plugged into our framework like a LoggerBase
	internal class OperationInfoFileLogger { // NOTE: NOT INHERITING LoggerBase raw TO MAKE IT SAFE TO USE IN ANY PROJECT
		readonly string _filePath;

		public OperationInfoFileLogger(string filePath) {
			_filePath = filePath;
		}

		public void Log(OperationInfoBase info) {
			_Write(_GetLogMessage(info));
		}

		void _Write(string message) {
			_EnsureDirectoryExists(_filePath);
			// A blank line before each entry separates it from the previous one.
			File.AppendAllText(_filePath, Environment.NewLine);
			Console.WriteLine(message);
			string[] lines = message.Split(new string[]{Environment.NewLine}, StringSplitOptions.None);
			File.AppendAllLines(_filePath, lines);
		}

		static string _GetLogMessage(OperationInfoBase info) {
			string[] lines = {
				String.Format("[{0}] {1}::{2}", info.Timestamp, info.ComponentName, info.Name),
				_Indent(info.Message, 2)
			};
			return String.Join(Environment.NewLine, lines);
		}

		static string _Indent(string str, int level) {
			// Only Environment.NewLine splits; other line breaks stay inside one indented line.
			return _IndentLines(str.Split(new string[]{Environment.NewLine}, StringSplitOptions.None), level);
		}

		static string _IndentLines(IEnumerable<string> lines, int level) {
			// Level 2 yields two spaces.
			string leader = String.Concat(Enumerable.Repeat(' ', level));
			return String.Join(Environment.NewLine, lines.Select(line => leader + line));
		}

		static void _EnsureDirectoryExists(string path) {
			string dirPath = Path.GetDirectoryName(path);
			// A bare file name gives an empty directory, which CreateDirectory would reject; the
			// file then goes in the working directory.
			if (String.IsNullOrEmpty(dirPath) || Directory.Exists(dirPath)) {
				return;
			}
			Directory.CreateDirectory(dirPath);
		}
	}
}
