/*
 * Static helpers with no shared state: registry reads through the local-machine hive, launching a
 * hidden process, writing a batch file that swaps in a new executable, choosing a LAN address, and
 * listing installed programs from their uninstall entries.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;

namespace AtHome_Serveur.src.utils
{
    class Outils
    {
        public static RegistryKey GetRegistryKey()
        {
            return GetRegistryKey(null);
        }

        public static RegistryKey GetRegistryKey(string keyPath)
        {
            // The view matches the OS bitness, so a 32-bit process on 64-bit Windows reads the
            // 64-bit keys rather than the redirected ones.
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                         Environment.Is64BitOperatingSystem ?
                                         RegistryView.Registry64 : RegistryView.Registry32);

            if (!string.IsNullOrEmpty(keyPath))
            {
                // OpenSubKey returns null when the subkey does not exist.
                return localKey.OpenSubKey(keyPath);
            }

            return localKey;
        }

        public static String executeCmd(String cmd, String arguments)
        {
            //Execution de la commande systeme cmd
            Console.WriteLine(cmd+ " "+ arguments);
            String res = "false";
            System.Diagnostics.Process processus = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();

            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            startInfo.FileName = cmd;
            startInfo.Arguments = arguments;
            processus.StartInfo = startInfo;

            // Start reports false when no new process was started. The call does not wait for the
            // command to finish.
            bool status = processus.Start();
            if (status){
                res = "true";
            }

            // Close frees this Process object's resources; the started program keeps running.
            processus.Close();

            return res;
        }

        public static void createBatFile(String nameBatReplace)
        {
            //Création du fichier .bat s'il n'existe pas
            if (!File.Exists(nameBatReplace))
            {
                // Written only when the file is absent, so an existing file is never overwritten.
                // The batch copies the executable from the tmp folder over the current one,
                // deletes tmp and starts the program again.
                String[] lines = {
                    "ping 1.1.1.1 -n 1 -w 3000 > nul",
                    "copy \"tmp\\AtHome Serveur.exe\" \"AtHome Serveur.exe\"",
                    "rd \"tmp\" /S /Q",
                    "start \"\" \"AtHome Serveur.exe\""};

                // WriteAllLines creates a file, writes a collection of strings to the file,
                // and then closes the file.  You do NOT need to call Flush() or Close().
                System.IO.File.WriteAllLines(nameBatReplace, lines);
            }
        }

        public static String getIpLocale()
        {
            String retour = "";

            foreach(NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces()){
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    foreach (UnicastIPAddressInformation ip in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        // A 192.168. address on Wi-Fi or Ethernet is returned at once. Otherwise
                        // the last IPv4 address seen is kept, and "" comes back when there is
                        // none.
                        if (ip.Address.ToString().Contains("192.168."))
                        {
                            return ip.Address.ToString();
                        }

                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            retour = ip.Address.ToString();
                        }
                    }
                }
            }

            return retour;
        }

        public static string GetRegistryValue(string keyPath, string keyName)
        {
            RegistryKey localKey = GetRegistryKey(keyPath);

            // Returns null when the value is missing, and a non-string value makes the cast throw.
            return (string)localKey.GetValue(keyName);
        }

        public static String repertoireVlc()
        {
            String keyPath = @"SOFTWARE\VideoLAN\VLC";
            String keyName = "InstallDir";
            return GetRegistryValue(keyPath, keyName);
        }

        public static void AfficherLogicielsInstalles()
        {
            String name = "";
            String date = "";
            String uninstallKeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
            //Récup tous les key de Uninstall
            RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(uninstallKeyPath);
            foreach (string skName in uninstallKey.GetSubKeyNames())
            {
                //key de chaque soft
                RegistryKey skKey = uninstallKey.OpenSubKey(skName);
                try
                {
                    //Recupere le nom d'install et sa date
                    name = skKey.GetValue("DisplayName").ToString();
                    
                    try
                    {
                        date = skKey.GetValue("InstallDate").ToString();
                        // Rebuilds InstallDate by position: characters 6-7, then 4-5, then 0-3,
                        // joined by "/". A short or missing value falls into the catch and leaves
                        // date empty.
                        date = date.Substring(6, 2) + "/" + date.Substring(4, 2) + "/" + date.Substring(0, 4);
                    }
                    catch
                    { date = ""; }
                }
                catch
                {
                    // Entries without a DisplayName throw on ToString and are skipped through the
                    // empty name.
                    name = "";
                }
                
                if (name != "")
                {
                    Console.WriteLine(name);
                }
            }
        }
    }
}
