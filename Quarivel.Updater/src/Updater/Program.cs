/*
 * Entry point of the updater, dispatching on one of three command line verbs. The app update verb
 * validates its options, takes a named mutex without waiting and removes a legacy folder. It then
 * checks for updates and either runs the app update or deletes the temp folder, releasing the
 * mutex at the end. The Quarivel update verb validates its options and runs the helper self
 * update, and the clean verb deletes a temp folder. Failures inside each branch, and command line
 * parse errors, are written with AnytimeLogger rather than thrown.
 */
namespace Quarivel.Updater
{
    using CommandLine;
    using FluentValidation.Results;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using System.Threading;
    using Quarivel.Shared;
    using System.Collections.Generic;
    using System.Linq;
    using Quarivel.Shared.Updates.Operators;
    using System.ServiceProcess;
    using Polly;
    using Quarivel.Updater.Operators;
    using Quarivel.Shared.Logging;
    using System.Diagnostics;

    internal class Program
    {
        /// <summary>
        /// Inside Program this nested class hides the namespace level Retries, so every Retries
        /// reference here uses this policy. It handles any exception, not only IOException, so
        /// errors such as access denied during directory deletes are retried too. Ten retries 500
        /// ms apart give up to eleven attempts and about five seconds of waiting.
        /// </summary>
        private static class Retries
        {
            internal static Policy TenRetriesWith500msDelay { get; } = Policy
                .Handle<Exception>()
                .WaitAndRetry(10, _ => TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// Named after the current process name, so separate processes with that same name contend
        /// for the same mutex.
        /// </summary>
        private static Mutex updateAppMutex = new Mutex(true, Process.GetCurrentProcess().ProcessName);

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Because we try to delete as much as possible")]
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Because localOrRemoteFileHelper has no links to Demand")]
        private static void Main(string[] args)
        {
            // Need this because .NET 4.5 defaults to 4.0
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // A null args array is replaced with an empty one. The parser then runs at most one
            // WithParsed handler, the one matching the parsed verb, or else WithNotParsed.
            Parser.Default.ParseArguments<UpdateAppOptions, UpdateQuarivelOptions, CleanUpdateOptions>(args ?? new string[] { })
                .WithParsed<UpdateAppOptions>(options =>
                {
                    var validator = new UpdateAppOptionsValidator();

                    var validationResult = validator.Validate(options);

                    // Invalid options are printed to the console and nothing else happens: no
                    // mutex and no log file.
                    if (!validationResult.IsValid) { foreach (var error in validationResult.Errors) { Console.WriteLine(error); } return; }

                    // A zero timeout returns at once. When another process holds the mutex, this
                    // call returns false and the whole update is skipped without any log entry.
                    if (updateAppMutex.WaitOne(TimeSpan.Zero, true))
                    {
                        // Put this here in case the previous version of Quarivel still uses this directory
                        try
                        {
                            var legacyQuarivelDirectoryPath = Path.Combine(options.InstallDirectoryPath, "quarivel");
                            if (Directory.Exists(legacyQuarivelDirectoryPath))
                            {
                                Retries.TenRetriesWith500msDelay.Execute(() => Directory.Delete(legacyQuarivelDirectoryPath, true));
                            }
                        }
                        catch
                        {
                            // Don't worry about it, either we successfully deleted the directory or we were not able to and don't want to be blocked by this.
                        }
                        
                        // The release in the finally block must run on every path, because
                        // PerformUpdateQuarivel is only allowed to start once this mutex is
                        // released.
                        try
                        {
                            // Discover
                            var checkForUpdateState = new CheckForUpdatesOperator(options).Operate();

                            if (checkForUpdateState.UpdatesAvailable)
                            {
                                // Upgrade
                                new PerformUpdateAppOperator(checkForUpdateState).Operate();
                            }
                            else
                            {
                                // Cleanup
                                AnytimeLogger.Log(LogInfo.LogFilePaths(options.InstallDirectoryPath, options.Company, options.Product), $"Deleting the following path:\n{checkForUpdateState.TempDirectoryPath()}");
                                // If the folder is missing or stays locked, every retry fails and
                                // the last exception reaches the general catch below, where it is
                                // logged.
                                Retries.TenRetriesWith500msDelay.Execute(() => Directory.Delete(checkForUpdateState.TempDirectoryPath(), true));
                            }
                        }
                        catch (PreviouslySwallowedException e)
                        {
                            // Logged in the same format as any other exception, under the
                            // UpdateAppOptions context.
                            AnytimeLogger.Log(LogInfo.LogFilePaths(options.InstallDirectoryPath, options.Company, options.Product),
                                $"\r\nContext:    UpdateAppOptions\r\nException:  {e?.GetType()?.FullName}\r\nMessage:    {e?.Message}\r\nStackTrace: {e?.StackTrace}\r\n");
                        }
                        catch (Exception e)
                        {
                            AnytimeLogger.Log(LogInfo.LogFilePaths(options.InstallDirectoryPath, options.Company, options.Product),
                                $"\r\nContext:    UpdateAppOptions\r\nException:  {e?.GetType()?.FullName}\r\nMessage:    {e?.Message}\r\nStackTrace: {e?.StackTrace}\r\n");
                        }
                        finally
                        {
                            // Let Quarivel update itself now.
                            updateAppMutex.ReleaseMutex();
                        }
                    }
                })
                .WithParsed<UpdateQuarivelOptions>(options =>
                {
                    var validator = new UpdateQuarivelOptionsValidator();

                    var validationResult = validator.Validate(options);

                    if (!validationResult.IsValid) { foreach (var error in validationResult.Errors) { Console.WriteLine(error); } return; }

                    try
                    {
                        // Runs the helper executable and service replacement. The operator logs
                        // its own steps, and only exceptions escaping Operate reach the catch
                        // below.
                        new PerformUpdateQuarivelOperator(options).Operate();
                    }
                    catch (Exception e)
                    {
                        // Don't allow this to fail for whatever reason.
                        AnytimeLogger.Log(LogInfo.LogFilePaths(options.InstallDirectoryPath, options.Company, options.Product), 
                            $"\r\nContext:    UpdateQuarivelOptions\r\nException:  {e?.GetType()?.FullName}\r\nMessage:    {e?.Message}\r\nStackTrace: {e?.StackTrace}\r\n");
                    }
                })
                .WithParsed<CleanUpdateOptions>(options =>
                {
                    // A missing folder ends the clean verb silently, so the retrying delete below
                    // only runs on a folder that existed when checked.
                    if (!Directory.Exists(options.TempDirectoryPath)) { return; }

                    // Cleanup the update directory
                    try
                    {
                        // Failures here go only to the shared system log directly under the temp
                        // Quarivel folder, not to per-product log paths.
                        Retries.TenRetriesWith500msDelay.Execute(() => Directory.Delete(options.TempDirectoryPath, true));
                    }
                    catch (Exception e)
                    {
                        // Don't allow this to fail for whatever reason.

                        AnytimeLogger.Log(new[] { LogInfo.GetSystemLogFilePath() }, $"\r\nContext:    CleanUpdateOptions\r\nException:  {e?.GetType()?.FullName}\r\nMessage:    {e?.Message}\r\nStackTrace: {e?.StackTrace}\r\n");
                    }
                })
                .WithNotParsed(errors =>
                {
                    // Each parse error is written with its tag and whether it stops processing.
                    // The entries are joined by new lines and go to the shared system log only.
                    string messages = string.Join(Environment.NewLine, errors.Select(error => $"\r\nErrorType:       {error.Tag.ToString()}\r\nStopsProcessing: {error.StopsProcessing}\r\n").ToArray());

                    AnytimeLogger.Log(new[] { LogInfo.GetSystemLogFilePath() }, messages);
                });
        }

        private static class LogInfo
        {
            private static string _BaseSystemTempDir()
            {
                return Path.Combine(Path.GetTempPath(), Constants.QuarivelDirName);
            }

            private static string _GetSystemTempDir(string company, string product)
            {
                return Path.Combine(_BaseSystemTempDir(), company, product);
            }

            /// <summary>
            /// Returns the log file under the install's log folder and the one under the OS temp
            /// Quarivel folder with company and product subfolders. These match the state classes'
            /// LocalLogFilePath and SystemLogFilePath.
            /// </summary>
            internal static IEnumerable<string> LogFilePaths(string installDirPath, string company, string product)
            {
                return new[]
                {
                    Path.Combine(installDirPath, Constants.LogDirName, Constants.SystemLogFileName),
                    Path.Combine(_GetSystemTempDir(company, product), Constants.SystemLogFileName)
                };
            }

            /// <summary>
            /// Sits directly in the temp Quarivel folder with no company or product level; the
            /// clean verb and parse errors log here.
            /// </summary>
            internal static string GetSystemLogFilePath()
            {
                return Path.Combine(_BaseSystemTempDir(), Constants.SystemLogFileName);
            }
        }
    }
}
