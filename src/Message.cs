namespace BrabeLor
{
    using System.IO;
    using System.Windows.Forms;
    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Layout;

    /// <summary>
    /// The log file that every catch writes to, PrinoVexSplitPST.log beside the program, and the
    /// trial flag: this is the trial edition.
    /// </summary>
    internal static class Message
    {
        public static readonly ILog objLogFile;

        public static readonly bool IsDemoVersion = true;

        static Message()
        {
            FileAppender appender = new FileAppender();
            appender.File = Path.Combine(Application.StartupPath, "PrinoVexSplitPST.log");
            appender.Layout = new PatternLayout("%date %-5level %message%newline");
            appender.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Message).Assembly), appender);
            objLogFile = LogManager.GetLogger(typeof(Message));
        }
    }
}
