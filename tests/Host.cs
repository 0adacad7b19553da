/*
 * Gives the tests what the host would see (console output, closed message boxes, private controls)
 * and builds the Firebird databases they use. Tests share console writers and static program
 * state, so the assembly attribute runs them one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using ILVSLib.Datastores;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace exnTests
{
    /// <summary>
    /// What the host application sees, and the Firebird databases that the tests make
    /// </summary>
    static class Host
    {
        /// <summary>
        /// Ends with a semicolon so that callers can append further keys.
        /// </summary>
        public const string Server = "Data Source=127.0.0.1;";

        public static string Output(Action action, bool stdErr = false)
        {
            StringWriter writer = new StringWriter();
            TextWriter old = stdErr ? Console.Error : Console.Out;
            // Only the chosen writer is swapped. The finally restores it even if the action
            // throws, in which case the exception propagates and no text is returned.
            if (stdErr) Console.SetError(writer); else Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                if (stdErr) Console.SetError(old); else Console.SetOut(old);
            }
            return writer.ToString();
        }

        /// <summary>
        /// A new database on the server made from the shipped schema files; returns its path
        /// </summary>
        public static string CreateDb(params string[] schemaFiles)
        {
            // A new file name per call, so tests never share a database.
            string path = Path.Combine(Path.GetTempPath(), "exn" + Guid.NewGuid().ToString("N") + ".fdb");
            FbConnection.CreateDatabase($"DataSource=127.0.0.1;Database={path};User={Environment.GetEnvironmentVariable("ISC_USER")};" +
                $"Password={Environment.GetEnvironmentVariable("ISC_PASSWORD")}");
            Datastore ds = Open(path);
            // Schema.sql always runs first, then the given files in order. Each file is split at
            // every ';' and blank pieces are skipped.
            foreach (string file in schemaFiles.Prepend("Schema.sql"))
                foreach (string sql in File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)).Split(';'))
                    if (sql.Trim() != "")
                        ds.Execute(sql);
            ds.Close();
            return path;
        }

        public static Datastore Open(string path)
        {
            // The empty user makes the Datastore take its login from ISC_USER and ISC_PASSWORD.
            return new Datastore("127.0.0.1", path, 0, "", "");
        }

        public static T Field<T>(object obj, string name)
        {
            // Private fields declared on a base class are not found, only those of the runtime
            // type.
            return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        /// <summary>
        /// Runs the action and closes the modal message boxes that it opens
        /// </summary>
        public static void ClosingMessageBoxes(Action action)
        {
            // A Windows Forms timer ticks only while messages are pumped, for example inside a
            // modal box the action opens. Each tick closes every open form.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
        }
    }
}
