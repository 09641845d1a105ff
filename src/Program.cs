using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Evdador.Diagnostics;
using Evdador.Podium.Config;
using Trace = Evdador.Diagnostics.Trace;

namespace Evdador.Podium.Config
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Order matters. The culture comes first so later messages use the chosen resource
            // set. The command line comes before the tracer because InitialiseTracer reads the
            // verbose switch.
            try
            {
                // Initialise the current culture to ensure our specific resource set is used.
                Program.InitialiseCurrentCulture();

                // Parse the command line arguments.
                CommandLine.Initialise(args);

                Program.InitialiseTracer();

                try
                {
                    // Both calls must run before the first window is created, so they stay ahead
                    // of ConfigurationForm.GetInstance. SetCompatibleTextRenderingDefault throws
                    // InvalidOperationException once a window exists.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(ConfigurationForm.GetInstance());
                }
                catch (Exception e)
                {
                    // Let people know that their application has caused some sort of exception.
                    // We don't want their app to fail silently i.e. to live for a while and die without telling us.
                    // The app. will end with a message displayed to indicate the nature of the fatal error.
                    MessageBox.Show("An unrecoverable error has occurred!\nThe application will now close.", "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Write to the tracer targets.
                    Trace.WriteLine(e, TraceLevel.Error);
                }
            }
            catch (SecurityException)
            {
                // It failed because of insufficient permissions being present.
                MessageBox.Show(LocalisedResources.MainSecurityExceptionText, LocalisedResources.MainSecurityExceptionTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Initialise the file based tracer.
        /// Also update the TraceSwitch level to reflect the presence or lack of the verbose command line switch.
        /// </summary>
        private static void InitialiseTracer()
        {
            Trace.OutputLevelAsCategory = true;
            // Only the presence of the switch is checked. Without it the level is Info.
            if (CommandLine.CheckKeyExists("verbose") == true)
            {
                Trace.Switch.Level = TraceLevel.Verbose;
            }
            else
            {
                Trace.Switch.Level = TraceLevel.Info;
            }
            Trace.AutoFlush = true;

            // Emit to a log file.
            Program.AddTraceListener();
        }

        /// <summary>
        /// Add the log file trace listener.
        /// </summary>
        private static void AddTraceListener()
        {
            // The log file will be created in the application data folder, under the user's profile.
            string logFilePath = Path.Combine(Application.UserAppDataPath, "log.txt");

            // If this isn't the first instance then create a separate log file for each instance.
            if (Application.IsFirstInstance() == false)
            {
                // Include the process id in the filename so they're an easier match to the instance.
                Process currentProcess = Process.GetCurrentProcess();
                // A second instance cannot open log.txt for writing while the first holds it with
                // FileShare.Read, so it gets its own file. Process id 4312 gives log4312.txt.
                logFilePath = Path.Combine(Application.UserAppDataPath, "log" + currentProcess.Id.ToString() + ".txt");
            }

            // Setup a stream writer to output to a log file.
            // We must cope with a FileStream that is being used by another process, hence the FileShare.Read setting.
            FileStream logStream;
            TextWriterTraceListener traceListener;
            // If opening fails, no listener is added and the error only reaches listeners already
            // registered.
            try
            {
                // Note that the mode is create, so an existing log file is overwritten.
                // The tracer writes to the stream in real time.
                // The stream is a route for the data to be written, and nothing more.
                logStream = new FileStream(logFilePath, FileMode.Create, FileAccess.Write, FileShare.Read);
                traceListener = new TextWriterTraceListener(logStream);

                // Indicate the context of the trace output.
                traceListener.Name = "LogFileTraceListener";
                // Stamps each entry with the date and time.
                traceListener.TraceOutputOptions = TraceOptions.DateTime;

                // Finally add the tracer to the trace listeners collection so that the output will be emitted.
                Trace.Listeners.Add(traceListener);
            }
            catch (IOException e)
            {
                // Something has gone wrong - maybe a problem with the path or it isn't accessible.
                Trace.WriteLine(e);
            }
        }
        /// <summary>
        /// Initialise the current culture to ensure our specific resource set is used.
        /// </summary>
        private static void InitialiseCurrentCulture()
        {
            // Initialise the current culture to use one of our resource sets.
            ResourceManager resources = new ResourceManager("Evdador.Podium.LocalisedResources", Assembly.GetExecutingAssembly());

            // Default the UI culture to U.K. English.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");

            // tryParents is false, so the switch happens only when a resource set exists for that
            // exact culture. For example, fr-FR with only a French set stays en-GB.
            if (resources.GetResourceSet(Thread.CurrentThread.CurrentCulture, true, false) != null)
            {
                // CurrentCulture carries the user's regional setting. The UI culture follows it
                // only when resources for it exist.
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            }
        }
    }
}
