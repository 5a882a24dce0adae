/*
 * Sets up a per-type logging singleton that writes bare message text to a CSV file in Unity's
 * temporary cache folder. Subclasses choose the logger name, the file prefix and whether an
 * existing file is appended to or replaced. Once a profile exists, the file name uses the
 * profile's nickname; before that it uses Player.
 */
using System.IO;
using Logging;

public class BaseLogger<T> : LoggerSingleton<T> where T : new()
{
	public BaseLogger()
	{
		// These virtual getters run inside the base constructor and already reach the subclass
		// overrides; this works because they return constants and touch no subclass fields.
		LoggerSingleton<T>.SetLoggerName(this.loggerName);
		for (int i = 0; i < LoggerSingleton<T>.GetHandlerCount(); i++)
		{
			LoggerSingleton<T>.RemoveHandler(LoggerSingleton<T>.GetHandler(i));
		}
		string temporaryCachePath = UnityEngine.Application.temporaryCachePath;
		string logPath = Path.Combine(temporaryCachePath, this.fileName + "Player.csv");
		if (GameManager.instance != null && GameManager.instance.profile != null)
		{
			logPath = Path.Combine(temporaryCachePath, this.fileName + GameManager.instance.profile.gamespyNickname + ".csv");
		}
		string oldLog = string.Empty;
		if (File.Exists(logPath) && this.restoreOldLog)
		{
			TextReader textReader = File.OpenText(logPath);
			oldLog = textReader.ReadToEnd();
			textReader.Close();
		}
		Logging.IHandler handler = new Logging.FileHandler(logPath, this.restoreOldLog ? FileMode.Append : FileMode.Create);
		SimpleFormatter simpleFormatter = new SimpleFormatter();
		simpleFormatter.MessageFormat = "{0}";
		handler.SetFormatter(simpleFormatter);
		LoggerSingleton<T>.Propagate = false;
		LoggerSingleton<T>.AddHandler(handler);
		LoggerSingleton<T>.SetLevel(20);
	}

	protected virtual string loggerName
	{
		get
		{
			return "App.Balance";
		}
	}

	protected virtual string fileName
	{
		get
		{
			return "base";
		}
	}

	protected virtual string headerString
	{
		get
		{
			return string.Empty;
		}
	}

	protected virtual bool restoreOldLog
	{
		get
		{
			return true;
		}
	}
}
