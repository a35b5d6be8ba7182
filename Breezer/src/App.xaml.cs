/*
 * ProxyLauncher holds one static remoting proxy to a separate server executable that sits next to
 * this assembly. A named mutex tells whether the server is already running. If it is not, the
 * server is started as a minimized process. The command methods lazily call EstablishProxy
 * whenever the proxy is null. EstablishProxy makes sure the server runs, registers the IPC client
 * channel once, gets the remote object, pings it, and hooks application exit so the channel is
 * unregistered. The process handle and started flag are set only by StartProxyProcess, so
 * CloseProcess works only for a server launched by this process.
 */
using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using Ixnerix.Shared.Licensing;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Starts the server process and sends commands to it through the remoting proxy
/// </summary>
internal sealed class ProxyLauncher
{
    /// <summary>
    /// Stays null until EstablishProxy assigns it; after that it is reused by every send method.
    /// </summary>
    private static Proxy proxy;
    /// <summary>
    /// Set only by StartProxyProcess, so it stays false when the server was started by another
    /// process.
    /// </summary>
    private static bool isSLRServerProcessStarted;
    private static Process slrProcess;

    public static Process GetLaunchedProcess()
    {
        return slrProcess;
    }
    /// <summary>
    /// provides whether the server process is started or not
    /// </summary>
    /// <returns></returns>
    static internal bool IsLaunched()
    {
        return isSLRServerProcessStarted;
    }


    /// <summary>
    /// Creates the Inter process communication
    /// </summary>
    private static void EstablishProxy()
    {
        // Returns early in the designer so that no server process is launched and no channel is
        // registered there.
        if (DesignerDetector.IsDesignMode)
        {
            return;
        }

        try
        {
            // Runs first so the server exists before the channel and proxy are set up and pinged.
            EnsureRunning();
            var props = new Hashtable();
            props[StringHelper.DecodeFromBase64("cG9ydE5hbWU=")] = StringHelper.DecodeFromBase64("YnJlZXplci42MF90cy5wbGF5YmFja19zZXJ2aWNl");
            props[StringHelper.DecodeFromBase64("Y3JlYXRpb25Nb2RlcmF0b3I=")] = StringHelper.DecodeFromBase64("Y3JlYXRpb25Nb2RlcmF0b3JeQnJlZXplcl83MzJBRTc0OTMzNjc0NTE5OEUxQTU5Q0JGQjU2NTU2");

            // Looks the channel up by name before registering it, because EstablishProxy can run
            // again on reconnect and the same channel name cannot be registered twice.
            var oIChnl = (IpcChannel)ChannelServices.GetChannel(StringHelper.DecodeFromBase64("SVBDIENsaWVudCBDaGFubmVsIENyZWF0b3JeQnJlZXplcl83MzJBRTc0OTMzNjc0NTE5OEUxQTU5Q0JGQjU2NTU2"));
            if (oIChnl == null)
            {
                oIChnl = new IpcChannel(props, null, null);
                ChannelServices.RegisterChannel(oIChnl, true);
            }

            // Activator.GetObject only builds a transparent proxy without contacting the server,
            // so a non-null result does not prove the server answers; the ping loop below checks
            // that.
            proxy = (Proxy)Activator.GetObject(typeof(Proxy), StringHelper.DecodeFromBase64("aXBjOi8vYnJlZXplci42MF90cy5wbGF5YmFja19zZXJ2aWNlL1Byb3h5"));
            if (proxy == null)
            {
                throw new AppException(StringHelper.DecodeFromBase64("Q291bGQgbm90IGZpbmQgcmVtb3RhYmxlIG9iamVjdC4="));
            }

            // A failed Ping is followed by a 100 ms pause. The counter is checked after each
            // attempt, so the loop makes at most five passes before it throws. The outer catch
            // absorbs that exception, and proxy keeps the object assigned above.
            var pinged = false;
            var count = 0;
            while (!pinged)
            {
                try
                {
                    pinged = proxy.Ping();
                }
                catch
                {
                    Thread.Sleep(100);
                }

                if (count > 3)
                {
                    throw new AppException(StringHelper.DecodeFromBase64("VW5hYmxlIHRvIHB1bmcgc2VydmVyIHByb2Nlc3M="));
                }

                count++;
            }

            // Reached only after a successful ping; the handler unregisters the channel when the
            // WPF application exits.
            Application.Current.Exit += OnApplicationExit;
        }
        catch
        {
            //Error while communication
        }
    }

    /// <summary>
    /// Ensure the server is running
    /// </summary>
    internal static void EnsureRunning()
    {
        // Starts the server only when the mutex check finds no running instance.
        if (!IsAlreadyRunning())
        {
            StartProxyProcess();
        }
    }


    private static void OnApplicationExit(object sender, EventArgs e)
    {
        // Uses the same channel name as the lookup in EstablishProxy; the two must stay identical.
        var ipcChannel = ChannelServices.GetChannel(StringHelper.DecodeFromBase64("SVBDIENsaWVudCBDaGFubmVsIENyZWF0b3JeQnJlZXplcl83MzJBRTc0OTMzNjc0NTE5OEUxQTU5Q0JGQjU2NTU2"));
        ChannelServices.UnregisterChannel(ipcChannel);
    }

    /// <summary>
    /// Ping the server
    /// </summary>
    private static void PingSLRService()
    {
        proxy.Ping();
    }

    /// <summary>
    /// Verifies whether the server executable exists
    /// </summary>
    /// <returns>boolean true or false</returns>
    private static bool SLRServerExists()
    {
        // Resolves the executable against the folder of the assembly that contains ProxyLauncher,
        // not the current working directory.
        var executingAssemblyLocation = System.Reflection.Assembly.GetAssembly(typeof(ProxyLauncher)).Location;
        var directory = Path.GetDirectoryName(executingAssemblyLocation);
        return File.Exists(Path.Combine(directory, StringHelper.DecodeFromBase64("U291bmRyb3BsZXQuZXhl")));
    }


    /// <summary>
    /// Starts the server process
    /// </summary>
    public static void StartProxyProcess()
    {
        var executingAssemblyLocation = System.Reflection.Assembly.GetAssembly(typeof(ProxyLauncher)).Location;
        var directory = Path.GetDirectoryName(executingAssemblyLocation);
        var pro = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(directory, StringHelper.DecodeFromBase64("U291bmRyb3BsZXQuZXhl"))
                , WorkingDirectory = directory
                , ErrorDialog = false
                , WindowStyle = ProcessWindowStyle.Minimized
            }
        };

        // Process.Start throws if the file is missing. WaitForInputIdle then waits up to 3000 ms
        // for the server's message loop before the extra 100 ms pause.
        pro.Start();
        pro.WaitForInputIdle(3000);
        Thread.Sleep(100);

        // Recorded only after Start has succeeded, so CloseProcess never sees a process that was
        // not started.
        slrProcess = pro;
        isSLRServerProcessStarted = true;
    }

    /// <summary>
    /// Checks if the server exist by locking a mutex
    /// </summary>
    /// <returns></returns>
    public static bool IsAlreadyRunning()
    {
        // The server counts as present when another handle to the same named mutex already exists
        // (createdNew is false). The local handle is disposed right away at the end of the using
        // block.
        var isServerPresent = false;

        var createdNew = true;
        using (var tmpMutex =
            new Mutex(true, StringHelper.DecodeFromBase64("U291bmRyb3BsZXRWNC4wXjk1QjgzRTQwODZGMTQyNjdBNzAyNjMzQzNFRTA5RDVG"), out createdNew))
        {
            if (!createdNew)
            {
                isServerPresent = true;
            }
        }
        return isServerPresent;
    }

    /// <summary>
    /// Sends a command to the server, reconnecting when remoting fails
    /// </summary>
    internal static void SendCommandOrReconnect()
    {
        // Unlike the other send methods, this one does not check IsAlreadyRunning; EstablishProxy
        // starts the server if needed. A RemotingException, such as a stale proxy, rebuilds the
        // connection without resending the command, and any other exception is swallowed.
        try
        {
            if (proxy == null)
            {
                EstablishProxy();
            }

            proxy.SendCommand(StringHelper.DecodeFromBase64("Q29tbWFuZFR5cGVeU3RhcnQ="));
        }
        catch (RemotingException)
        {
            EstablishProxy();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Only talks to a server that is already running and never starts one. The reply is discarded,
    /// and every exception is swallowed.
    /// </summary>
    internal static void SendFirstCommand()
    {
        try
        {
            if (!IsAlreadyRunning())
            {
                return;
            }

            if (proxy == null)
            {
                EstablishProxy();
            }

            var nullObj = proxy.SendCommand(StringHelper.DecodeFromBase64("Q29tbWFuZFR5cGVeUHJldg=="));
            return;
        }
        catch (Exception)
        {
            return;
        }
    }

    /// <summary>
    /// Same pattern as SendFirstCommand; only the command string differs.
    /// </summary>
    internal static void SendSecondCommand()
    {
        try
        {
            if (!IsAlreadyRunning())
            {
                return;
            }

            if (proxy == null)
            {
                EstablishProxy();
            }

            var nullObj = proxy.SendCommand(StringHelper.DecodeFromBase64("Q29tbWFuZFR5cGVeTmV4dA=="));
            return;
        }
        catch (Exception)
        {
            return;
        }
    }

    /// <summary>
    /// Same pattern as SendFirstCommand, with its own command string.
    /// </summary>
    internal static void SendThirdCommand()
    {
        try
        {
            if (!IsAlreadyRunning())
            {
                return;
            }

            if (proxy == null)
            {
                EstablishProxy();
            }

            var nullObj = proxy.SendCommand(StringHelper.DecodeFromBase64("Q29tbWFuZFR5cGVeVm9sdW1lVXA="));
            return;
        }
        catch (Exception)
        {
            return;
        }
    }

    /// <summary>
    /// Same pattern as SendFirstCommand, with its own command string.
    /// </summary>
    internal static void SendFourthCommand()
    {
        try
        {
            if (!IsAlreadyRunning())
            {
                return;
            }

            if (proxy == null)
            {
                EstablishProxy();
            }

            var nullObj = proxy.SendCommand(StringHelper.DecodeFromBase64("Q29tbWFuZFR5cGVeVm9sRG93"));
            return;
        }
        catch (Exception)
        {
            return;
        }
    }

    /// <summary>
    /// Returns the server's reply cast to bool. No running server, a failed call, or a reply that
    /// is not a bool all give false.
    /// </summary>
    internal static bool QueryCommandResult()
    {
        try
        {
            if (!IsAlreadyRunning())
            {
                return false;
            }

            if (proxy == null)
            {
                EstablishProxy();
            }

            return (bool)proxy.SendCommand(StringHelper.DecodeFromBase64("Q29tbWFuZFR5cGVeUGxheQ=="));
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Closes the main window of the server process started by this application
    /// </summary>
    internal static void CloseProcess()
    {
        // Throws when this process did not launch the server. CloseMainWindow only asks the
        // process to close and does not kill it.
        if (!IsLaunched())
        {
            throw new AppException(StringHelper.DecodeFromBase64("U291bmRyb3BsZXQgU0xSIFNlcnZlciBpcyBub3Qgc3RhcnRlZCBieSBob3N0IGFwcGxpY2F0aW9u"));
        }

        if (!GetLaunchedProcess().HasExited)
        {
            GetLaunchedProcess().CloseMainWindow();
        }
    }
}
