/*
 * Runs an exiftool executable found under the application's startup folder against one file and
 * returns its output, either parsed from JSON into an ExifFileJson or as raw text. Both public
 * methods follow the same sequence: build ProcessStartInfo with redirected output and error, start
 * the process, start one reader thread per stream, wait for exit, then join both threads before
 * using the captured text. The process, start info and captured strings live in instance fields
 * that each call overwrites, so one instance should run one call at a time. A missing executable
 * or any exception yields an empty result rather than an error.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows.Forms;

namespace ExiftoolReader
{
    public class ExifToolReader
    {

        string stdOut;
        string stdErr;


        ProcessStartInfo psi;
        Process activeProcess; // the process we started.

        public ExifToolReader()
        {

        }


        /// <summary>
        /// ReadToEnd blocks until the process closes its error stream. Running it on its own thread
        /// keeps the child from stalling on a full pipe while the other stream is being read.
        /// </summary>
        private void Thread_ReadStandardError()
        {
            if (activeProcess != null)
            {
                stdErr = activeProcess.StandardError.ReadToEnd();
            }
        }

        /// <summary>
        /// Same pattern for standard output. The stored text is used only after Join, which
        /// guarantees the assignment has finished.
        /// </summary>
        private void Thread_ReadStandardOut()
        {
            if (activeProcess != null)
            {
                stdOut = activeProcess.StandardOutput.ReadToEnd();
            }
        }

        public ExifFileJson GetExifImageExifTool(string sFile)
        {
            // Without the executable there is nothing to run, so a new ExifFileJson with all
            // fields null is returned.
            if (!File.Exists(Application.StartupPath + "\\ExifTool\\exiftool.exe"))
            {
                return new ExifFileJson();
            }


            try
            {
                psi = new ProcessStartInfo();
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;

                psi.RedirectStandardOutput = true;
                psi.StandardOutputEncoding = UTF8Encoding.UTF8;
                psi.RedirectStandardError = true;
               
                // The -j option asks exiftool for JSON output. The path is wrapped in quotes so
                // that spaces stay within one argument.
                psi.Arguments = "-j \"" + sFile + "\"";
                psi.FileName = Application.StartupPath + "\\ExifTool\\exiftool.exe";

                Thread readStandardErrorThread = new Thread(Thread_ReadStandardError);
                Thread readStandardOutThread = new Thread(Thread_ReadStandardOut);

                // Reader threads are started only after Start, because they read activeProcess.
                activeProcess = Process.Start(psi);
                if (psi.RedirectStandardError)
                {
                    readStandardErrorThread.Start();
                }
                if (psi.RedirectStandardOutput)
                {
                  
                    readStandardOutThread.Start();
                }
              
                
                activeProcess.WaitForExit();
                readStandardErrorThread.Join();
                readStandardOutThread.Join();

                string cJSon = stdOut;



                MemoryStream vlLocstream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(cJSon));
                DataContractJsonSerializer jsonVoiceLocSerializer = new DataContractJsonSerializer(typeof(ExifFileJson[]));
                // The JSON is an array with one object per file, and FirstOrDefault returns null
                // if that array is empty. A missing SourceFile makes ReadObject throw, which the
                // catch turns into an empty object.
                var vExifFileJson = jsonVoiceLocSerializer.ReadObject(vlLocstream) as ExifFileJson[];
                
                return vExifFileJson.FirstOrDefault();
            }
            catch
            {
                return new ExifFileJson();
            }

        }

        public string GetExifImageExifToolString(string sFile)
        {
            if (!File.Exists(Application.StartupPath + "\\ExifTool\\exiftool.exe"))
            {
                return "";
            }

            try
            {
                psi = new ProcessStartInfo();
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;

                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.Arguments = "\"" + sFile + "\"";
                psi.FileName = Application.StartupPath + "\\ExifTool\\exiftool.exe";



                Thread readStandardErrorThread = new Thread(Thread_ReadStandardError);
                Thread readStandardOutThread = new Thread(Thread_ReadStandardOut);

                activeProcess = Process.Start(psi);
                if (psi.RedirectStandardError)
                {
                    readStandardErrorThread.Start();
                }
                if (psi.RedirectStandardOutput)
                {

                    readStandardOutThread.Start();
                }

                activeProcess.WaitForExit();
                readStandardErrorThread.Join();
                readStandardOutThread.Join();

                // Standard error is appended after standard output, so any warnings follow the tag
                // listing in the returned text.
                string cJSon = stdOut + stdErr;



                return cJSon;
            }
            catch
            {
                return "";
            }
        }


    }


    [DataContract]
    public class ExifFileJson
    {

        /// <summary>
        /// Required: JSON without SourceFile fails deserialization. Every other member is optional
        /// and stays null when absent.
        /// </summary>
        [DataMember(IsRequired=true,Name="SourceFile")]
        public string SourceFile;
        [DataMember(IsRequired = false)]
        public string DateTimeOriginal;
        [DataMember(IsRequired = false)]
        public string CreateDate;
        [DataMember(IsRequired = false)]
        public string ModifyDate;
        [DataMember(IsRequired = false)]
        public string GPSAltitude;
        [DataMember(IsRequired = false)]
        public string GPSLatitude;
        [DataMember(IsRequired = false)]
        public string GPSLongitude;
        [DataMember(IsRequired = false)]
        public string Make;
        [DataMember(IsRequired = false)]
        public string Model;
        [DataMember(IsRequired = false)]
        public string SoftwareVersion;
        [DataMember(IsRequired = false)]
        public string GPSPosition;
        [DataMember(IsRequired = false)]
        public string XMPToolkit;
        [DataMember(IsRequired = false)]
        public string Encoder;
        [DataMember(IsRequired = false)]
        public string HandlerVendorID;
        [DataMember(IsRequired = false)]
        public string Title;
        [DataMember(IsRequired = false)]
        public string Author;
        [DataMember(IsRequired = false)]
        public string Copyright;
        [DataMember(IsRequired = false)]
        public string Description;
        [DataMember(IsRequired = false)]
        public string TextJunk;
        [DataMember(IsRequired = false)]
        public string MuxingApp;
        [DataMember(IsRequired = false)]
        public string WritingApp;

        /// <summary>
        /// Runs after each object is deserialized and turns forward slashes in SourceFile into
        /// backslashes, so D:/x/a.mp4 becomes D:\x\a.mp4.
        /// </summary>
        [OnDeserialized]
        internal void ReplaceBackSlashes(StreamingContext context)
        {
            SourceFile = SourceFile.Replace('/', '\\');
        }

    }





}
