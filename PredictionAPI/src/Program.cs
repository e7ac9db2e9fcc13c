/*
 * Starts the prediction web host as a single process. Main settles an OpenMP thread count, from an
 * ompThreads argument or from platform detection, and exports it as environment variables. It then
 * kills any other PredictionAPI process, builds the host and tries to take a named mutex without
 * waiting. Start tunes the thread pool, fixes the default culture and, through a temporary scope,
 * hands the thread count and the argument port to services. After that host.Run blocks until
 * shutdown. Arguments are read by position: index 1 is the version and index 2 a name=value port.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using PredictionQRCode;
using Serilog;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net.Sockets;
using System.Linq;
using System.Threading;
using Utilities;
using System.IO;
using Infrastructure;

namespace PredictionAPI;

public class Program
{
    public static void Main(string[] args)
    {
        // Parse optimal thread count early, before logging is initialized
        int optimalThreadCount = ParseOptimalThreadCount(args);
        // Done before the host and its services are built, so any OpenMP runtime they load reads
        // these variables when it initializes.
        SetOpenMPEnvironmentEarly(optimalThreadCount);
        
        // Every other process with this executable's name is killed before the mutex is tried; the
        // running process is excluded by comparing ids.
        KillDanglingPredictionAPIIfAny();
        using var mutex = new Mutex(false, "Venue Synthesis");
        var host = CreateHostBuilder(args).Build();
        // Starts true because an AbandonedMutexException means the wait did acquire the mutex left
        // by an ended holder, so the final release must still run.
        bool bStateofMutext = true;
        try
        {
             // A zero timeout returns at once; false means another holder has the mutex, and
             // start-up continues anyway, only skipping the release at the end.
             bStateofMutext = mutex.WaitOne(0);
        }
        catch (AbandonedMutexException)
        {
           Utilities.PredictionLogger.Information("Mutex acquired in abandoned state");
        }
        
        Utilities.PredictionLogger.Information("Mutex acquired state is : "+ bStateofMutext);
        LogOpenMPConfiguration(optimalThreadCount);
        Start(args, host, optimalThreadCount);
        // Blocks until the host shuts down; the mutex release below happens only after that.
        host.Run();
        // ReleaseMutex throws if this thread does not own the mutex, hence the guard on the
        // acquisition result.
        if (bStateofMutext)
        {
            mutex.ReleaseMutex();
            Utilities.PredictionLogger.Information("Mutex released");
        }
    }

    /// <summary>
    /// Runs after the host is built but before it starts; errors while configuring services are
    /// logged and swallowed, so the host still runs.
    /// </summary>
    private static IHost Start(string[] args, IHost host, int optimalThreadCount)
    {
        LogPredictionVersion(args);
        
        // Configure ThreadPool for better macOS performance
        ThreadPool.GetMinThreads(out var workerThreads, out var completionPortThreads);
        var processorCount = Environment.ProcessorCount;
        
        // Cross-platform ThreadPool optimization: minimum half the cores, but at least platform defaults
        var minWorkerThreads = Math.Max(workerThreads, processorCount / 2);
        ThreadPool.SetMinThreads(minWorkerThreads, completionPortThreads);
        
        var platformName = OperatingSystem.IsMacOS() ? "macOS" : 
                          OperatingSystem.IsWindows() ? "Windows" : "Linux";
        PredictionLogger.Information($"{platformName} Thread Pool optimized: MinWorkerThreads={minWorkerThreads}, ProcessorCount={processorCount}");
        
        // The scope is disposed when Start returns, so the values set below last only on services
        // registered with a longer lifetime than the scope.
        using var scope = host.Services.CreateScope();
        try
        {
           
            // Threads that have not set their own culture format and parse numbers and dates
            // invariantly, independent of the machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            var ompConfiguration = scope.ServiceProvider.GetService<OpenMPConfiguration>();
            ompConfiguration.OptimalThreadCount = optimalThreadCount;
            var mgr = scope.ServiceProvider.GetService<ISolrozoManager>();
            // Tells the manager which TCP port to use; GetAvailablePort describes how the third
            // argument is parsed and what a missing or malformed one gives.
            mgr.TcpIpPort = GetAvailablePort(args);
            // Created at start, as its constructor subscribes the only listener of the import-finished event.
            scope.ServiceProvider.GetService<IPlanesHandler>();

        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in "+System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }
        return host;
    }

    /// <summary>
    /// GetProcessesByName matches the process name without extension, so this finds other running
    /// copies of this executable.
    /// </summary>
    private static void KillDanglingPredictionAPIIfAny()
	{
		Process[] processes = Process.GetProcessesByName("PredictionAPI");
		foreach (Process p in processes)
        {
			if (p.Id != Process.GetCurrentProcess().Id)
            {
				p.Kill();
			}
        }
    }

    /// <summary>
    /// Parse optimal thread count from command line args early (before logging)
    /// </summary>
    private static int ParseOptimalThreadCount(string[] args)
    {
        try
        {
            // Look for ompThreads parameter from Qt
            foreach (var arg in args)
            {
                // The prefix match ignores case and the first positive integer wins:
                // "ompThreads=8" returns 8, while "ompThreads=0" or "ompThreads=x" is skipped and
                // later arguments are still searched.
                if (arg.StartsWith("ompThreads=", StringComparison.OrdinalIgnoreCase))
                {
                    var threadCountStr = arg.Substring("ompThreads=".Length);
                    if (int.TryParse(threadCountStr, out var qtCalculatedThreads) && qtCalculatedThreads > 0)
                    {
                        PredictionLogger.Information($"Received optimal thread count from Qt: {qtCalculatedThreads}");
                        return qtCalculatedThreads;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Failed to parse ompThreads argument");
        }

        // Fallback: if Qt didn't provide ompThreads (e.g., when PredictionAPI is started independently),
        // calculate locally
        PredictionLogger.Information("ompThreads not provided by Qt, detecting locally");
        // macOS uses its performance-core count, Windows the core-count heuristic, and every other
        // platform all logical processors.
        if (OperatingSystem.IsMacOS())
        {
            return GetPerformanceCoreCount();
        }
        else if (OperatingSystem.IsWindows())
        {
            return GetOptimalThreadCountForWindows();
        }
        return Environment.ProcessorCount;
    }

    /// <summary>
    /// Set OpenMP environment variables that must be set before OpenMP library initialization
    /// </summary>
    private static void SetOpenMPEnvironmentEarly(int optimalThreadCount)
    {
        try
        {
            // Set OMP_NUM_THREADS explicitly to force OpenMP to respect our calculation
            Environment.SetEnvironmentVariable("OMP_NUM_THREADS", optimalThreadCount.ToString());
            // With dynamic adjustment off, the OpenMP runtime may not shrink parallel teams below
            // the requested thread count.
            Environment.SetEnvironmentVariable("OMP_DYNAMIC", "FALSE");
            
            if (OperatingSystem.IsWindows())
            {
                Environment.SetEnvironmentVariable("KMP_SETTINGS", "TRUE");
            }
            
            if (OperatingSystem.IsMacOS())
            {
                Environment.SetEnvironmentVariable("OMP_WAIT_POLICY", "active");
            }
        }
        catch
        {
            // Ignore if environment variables can't be set
        }
    }

    /// <summary>
    /// Log the OpenMP configuration after Serilog is initialized
    /// </summary>
    private static void LogOpenMPConfiguration(int optimalThreadCount)
    {
        try
        {
            var platformName = OperatingSystem.IsMacOS() ? "macOS" : 
                              OperatingSystem.IsWindows() ? "Windows" : "Linux";
            // Reads the variable back, so the log shows what the process really has, including an
            // inherited value if setting it failed earlier.
            var currentOmpThreads = Environment.GetEnvironmentVariable("OMP_NUM_THREADS");
            
            PredictionLogger.Information($"OpenMP configured for {platformName}: threads={currentOmpThreads}, total_cores={Environment.ProcessorCount}");
            
            if (OperatingSystem.IsMacOS())
            {
                var places = Environment.GetEnvironmentVariable("OMP_PLACES");
                var procBind = Environment.GetEnvironmentVariable("OMP_PROC_BIND");
                PredictionLogger.Information($"macOS OpenMP affinity: places={places}, proc_bind={procBind}");
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Failed to log OpenMP configuration");
        }
    }

    /// <summary>
    /// Get performance core count on macOS
    /// </summary>
    private static int GetPerformanceCoreCount()
    {
        try
        {
            // Try to detect Apple Silicon P-cores using sysctl
            if (OperatingSystem.IsMacOS())
            {
                // Get total core count first
                var totalCores = Environment.ProcessorCount;
                
                // The sysctl key gives the physical core count of performance level 0; where the
                // key is absent, the output does not parse as a positive number and the total
                // logical count is returned.
                using var process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "sysctl",
                        Arguments = "-n hw.perflevel0.physicalcpu",
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };

                process.Start();
                // Standard output is read to its end before waiting for exit, so a full pipe
                // buffer cannot leave the child blocked while this waits.
                var output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();

                if (int.TryParse(output, out var pCoreCount) && pCoreCount > 0)
                {
                    PredictionLogger.Information($"Detected Apple Silicon with {pCoreCount} P-cores (total cores: {totalCores})");
                    return pCoreCount;
                }

                // For Intel Macs or fallback, use all available cores
                PredictionLogger.Information($"Detected Intel Mac with uniform cores, using all {totalCores} cores");
                return totalCores;
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Failed to detect core configuration");
        }

        // Fallback: use all available cores
        return Environment.ProcessorCount;
    }
    
    /// <summary>
    /// Determine optimal thread count for Windows, especially for Intel hybrid architecture (E-core/P-core)
    /// </summary>
    private static int GetOptimalThreadCountForWindows()
    {
        // Logical processors are the only input: 16 or more gives 60% truncated toward zero, so 16
        // gives 9, 20 gives 12 and 32 gives 19, while 15 or fewer returns all of them.
        try
        {
            // Get total processor count
            var totalCores = Environment.ProcessorCount;
            
            // Check if this is likely a hybrid architecture (based on core count)
            if (totalCores >= 16)
            {
                // Apply 60% of total cores, rounded down
                var optimalThreads = (int)(totalCores * 0.6);
                
                PredictionLogger.Information($"Detected likely hybrid architecture on Windows, using {optimalThreads} threads");
                return optimalThreads;
            }
            
            // For older or non-hybrid CPUs, use all cores
            PredictionLogger.Information($"Using all {totalCores} cores on Windows");
            return totalCores;
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Failed to determine optimal thread count, using all cores");
            return Environment.ProcessorCount;
        }
    }

    /// <summary>
    /// Builds the host with Serilog and the Startup class; the web server listens only on loopback
    /// at the fixed port 11007, independent of the port passed to the manager in Start.
    /// </summary>
    public static IHostBuilder CreateHostBuilder(string[] args) =>
        Host.CreateDefaultBuilder(args)
            .UseSerilog()
            .ConfigureWebHostDefaults(webBuilder =>
            {
                var builder = new ConfigurationBuilder();
                builder.AddCommandLine(args);
                var configuration = builder.Build();
                webBuilder.UseStartup<Startup>();
                webBuilder.UseUrls("http://localhost:11007/");
                webBuilder.ConfigureKestrel(options =>
                {
                    // Kestrel rejects request bodies above 209,715,200 bytes.
                    options.Limits.MaxRequestBodySize = 200L * 1024 * 1024; // 200MB
                });
            });

    /// <summary>
    /// Expects the third argument as name=value and returns the part after the first '=':
    /// "port=5000" gives 5000 and "a=1=2" gives 1. Fewer than three arguments, a missing '=' or a
    /// non-number keep the debug default constant.
    /// </summary>
    public static int GetAvailablePort(string[] args)
    {
        int iPort = PredictionConstants.SOLROZO_TO_QT_PORT_DEBUG;
        try
        {
            if (args.Count() > 2)
            {
                string strParam = args[2];
                string[] tokens = strParam.Split('=');
                iPort = Convert.ToInt32(tokens[1]);

                PredictionLogger.Information("Available port sent from Qt {0}", iPort);
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }
        return iPort;
    }

    static void LogPredictionVersion(string[] args)
    {
        // The second argument (index 1) is taken as the version; with fewer than two arguments
        // nothing is logged.
        if (args.Count() >= 2)
        {
            string version = args.ElementAt(1);
            PredictionLogger.Information("Starting Venue Synthesis Version {0}", version);
        }
    }

    /// <summary>
    /// Starts the installed desktop application with a Debug argument when the registry yields an
    /// installation path; the started process is not waited on, and start failures are logged.
    /// </summary>
    private static void RunDevelopmentSetup()
    {
        Process process = null;
        string installationPath = FilePathHelper.GetInstallationPathFromRegistry();
        if (!string.IsNullOrEmpty(installationPath))
        {
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = Path.Combine(installationPath, @"Venue Synthesis\Venue Synthesis.exe");
                    psi.ArgumentList.Add("Debug");
                    process = Process.Start(psi);
                }
                if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
                {
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = Path.Combine(installationPath, @"Venue Synthesis.app");
                    psi.ArgumentList.Add("Debug");
                    psi.UseShellExecute = false;
                    process = Process.Start(psi);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }


    }
}
