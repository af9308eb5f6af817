/*
 * Drives the APS sensor driver DLL from managed code. The constructor loads the driver from the
 * system directory. Each setter looks up one exported function by name, wraps it in a delegate
 * with the matching signature and calls it with a value parsed from a string. Every setter returns
 * 0 when the call completed, -2 when no library handle is held, -3 when the export is missing and
 * -1 when parsing or the call throws; InvokeSnooze adds -4. The bool returned by the native
 * functions is not inspected, and the finalizer releases the handle.
 */
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.SerializeUtil;
using ThinkAPSAddin.PayloadTypes;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ThinkAPSAddin
{
    public class SetAPSSetting
    {
        /// <summary>
        /// Zero means no driver is loaded. Every setter checks this first and returns -2.
        /// </summary>
        private IntPtr lib_sensor_dll = IntPtr.Zero;

        public SetAPSSetting()
        {
            APSContractConstants apsConstants = new APSContractConstants();
            string APS_Driver = (Environment.Is64BitProcess ? apsConstants.FilePath_APS_Driver_x64 : apsConstants.FilePath_APS_Driver_x86);
            // A missing driver file leaves the handle at zero instead of throwing, so the object
            // still works and every setter reports -2.
            if (File.Exists(APS_Driver) == false)
                return;

            lib_sensor_dll = IntPtr.Zero;
            // LoadLibraryEx returns zero on failure, which the setters then treat the same as a
            // missing file.
            lib_sensor_dll = NativeMethods.LoadLibraryEx(APS_Driver, IntPtr.Zero, LOAD_LIBRARY_SEARCH_SYSTEM32);
        }

        ~SetAPSSetting()
        {
            // The library is freed only when the garbage collector finalizes the object, so it
            // stays loaded after a request until then.
            if (lib_sensor_dll != IntPtr.Zero)
                NativeMethods.FreeLibrary(lib_sensor_dll);
        }

        /*==== Shockproof Set ====*/
        public int SetAPSState(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;

                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofControl");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPCONTROL del = (LPSHPCONTROL)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPCONTROL));
                // Convert.ToBoolean accepts "true" or "false" in any case and turns null into
                // false. Other text, such as "1", throws FormatException and gives -1.
                del(Convert.ToBoolean(param));
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }

        /*==== Shockproof Manual Sensitivity Set ====*/
        public int SetSensitivitySetting(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;

                MANUALSENSITIVITY ctrlData = new MANUALSENSITIVITY();
                ctrlData.request_type = RequestType.SetData;
                // range is left at 0. A non-numeric value throws here, before the export lookup,
                // so it gives -1 even when the export is missing.
                ctrlData.sensitivity = Convert.ToInt32(param);

                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofManualSensitivitySetting");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPMANUALSENSSET del = (LPSHPMANUALSENSSET)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPMANUALSENSSET));
                del(ctrlData);
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }

        /*==== Shockproof Auto Disable Set ====*/
        public int SetAutoDisableSetting(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;

                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofSetAutoDisable");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPSETAUTODISABLE del = (LPSHPSETAUTODISABLE)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPSETAUTODISABLE));
                // "true" sends Enable, whose numeric value is 0, and "false" sends Disable, whose
                // value is 1.
                AutoDisableSetting setting = (Convert.ToBoolean(param) ? AutoDisableSetting.Enable : AutoDisableSetting.Disable);
                del(setting);
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }

        /*==== Shockproof Snooze Set ====*/
        public int SetSnoozeSetting(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;

                ENABLEDISABLESNOOZE ctrlData = new ENABLEDISABLESNOOZE();
                ctrlData.request_type = RequestType.SetData;
                // The flag is sent as an int: 1 for true, 0 for false.
                ctrlData.setting = Convert.ToBoolean(param) ? 1 : 0;
                
                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofEnableDisableSnooze");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPENDISSNOOZE del = (LPSHPENDISSNOOZE)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPENDISSNOOZE));
                del(ctrlData);
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }

        public int SetSnoozeTimeSetting(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;

                SNOOZECTRLDATA ctrlData = new SNOOZECTRLDATA();
                ctrlData.request_type = RequestType.SetData;
                // The value is multiplied by 60 and rounded by Convert.ToUInt32, so "2" becomes
                // 120 and "1.5" becomes 90. Parsing follows the current culture, and a value such
                // as "-1" throws OverflowException, giving -1. initial_delay_to_appear is sent as
                // 0.
                ctrlData.snooze_time = Convert.ToUInt32(Convert.ToDouble(param) * 60);
                
                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofSnoozeSetting");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPSNOOZESET del = (LPSHPSNOOZESET)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPSNOOZESET));
                del(ctrlData);
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// Reads the current snooze data, writes it back with snooze_time replaced, then calls
        /// ShockproofInvokeSnooze. Unlike SetSnoozeTimeSetting, the value is passed on without the
        /// factor of 60, so "5" sends 5. A result of -4 means the settings export was found but the
        /// invoke export was not.
        /// </summary>
        public int InvokeSnooze(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;

                //To get other parameters, request GET first                
                SNOOZECTRLDATA ctrlData = new SNOOZECTRLDATA();
                ctrlData.request_type = RequestType.GetData;
                
                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofSnoozeSetting");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPSNOOZESET snoozeSetting = (LPSHPSNOOZESET)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPSNOOZESET));
                snoozeSetting(ctrlData);

                // The same object is reused for the set call, so initial_delay_to_appear carries
                // whatever it holds after the get call rather than 0.
                ctrlData.request_type = RequestType.SetData;
                // A negative or fractional string throws here after the get call has already run,
                // and the method returns -1 without invoking the snooze.
                ctrlData.snooze_time = Convert.ToUInt32(param);
                snoozeSetting(ctrlData);

                sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofInvokeSnooze");
                if (sym == IntPtr.Zero)
                    return -4;

                LPSHPINVOKESNOOZE del = (LPSHPINVOKESNOOZE)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPINVOKESNOOZE));
                del();
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }

        public int SetPenSetting(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;                

                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofSetPenFeature");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPSETPENFEATURE del = (LPSHPSETPENFEATURE)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPSETPENFEATURE));
                del(Convert.ToBoolean(param));
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }

        public int SetPenDelaySetting(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;

                // Only "0", "5" and "10" are recognized, each scaled by 1000. Any other text,
                // including null or "20", sends 15000.
                int v;
                switch (param)
                {
                    case "0":
                        v = 0;
                        break;
                    case "5":
                        v = 5 * 1000;
                        break;
                    case "10":
                        v = 10 * 1000;
                        break;
                    default: // 15
                        v = 15 * 1000;
                        break;
                }

                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofSetPenDelayTime");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPSETPEN del = (LPSHPSETPEN)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPSETPEN));
                del(v);
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }

        public int SetTouchSetting(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;

                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofSetTouchFeature");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPSETTOUCHFEATURE del = (LPSHPSETTOUCHFEATURE)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPSETTOUCHFEATURE));
                del(Convert.ToBoolean(param));
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }

        public int SetPSensorSetting(string param)
        {
            int ret = 0;

            try
            {
                if (lib_sensor_dll == IntPtr.Zero)
                    return -2;

                IntPtr sym = NativeMethods.GetProcAddress(lib_sensor_dll, "ShockproofSetPsensorFeature");
                if (sym == IntPtr.Zero)
                    return -3;

                LPSHPSETPROXIMITYSENSORFEATURE del = (LPSHPSETPROXIMITYSENSORFEATURE)Marshal.GetDelegateForFunctionPointer(sym, typeof(LPSHPSETPROXIMITYSENSORFEATURE));
                del(Convert.ToBoolean(param));
            }
            catch (Exception)
            {
                ret = -1;
            }

            return ret;
        }


        #region auxiliary definition
        /// <summary>
        /// This Win32 flag makes LoadLibraryEx search the system directory for the DLL and its
        /// dependencies.
        /// </summary>
        public static readonly UInt32 LOAD_LIBRARY_SEARCH_SYSTEM32 = 0x00000800;

        /*==== Shockproof ====*/
        [StructLayout(LayoutKind.Sequential)]
        public class MANUALSENSITIVITY
        {
            /// <summary>
            /// Under sequential layout, fields marshal in declaration order. Because these are
            /// classes, each one is passed to the native function as a pointer to the struct.
            /// </summary>
            public RequestType request_type;
            public int range;
            public int sensitivity;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class ENABLEDISABLESNOOZE
        {
            public RequestType request_type;
            public int setting;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class SNOOZECTRLDATA
        {
            public RequestType request_type;
            public UInt32 initial_delay_to_appear;
            public UInt32 snooze_time;
        }


        /// <summary>
        /// The int values 0 and 1 are what the driver receives in request_type, so changing them
        /// changes the request that is sent.
        /// </summary>
        public enum RequestType : int
        {
            SetData = 0,
            GetData = 1
        }

        public enum AutoDisableSetting : int
        {
            Enable = 0,
            Disable = 1
        }


        /// <summary>
        /// Each delegate matches one export's signature, and bool parameters and results marshal as
        /// a 4-byte Win32 BOOL by default. The setters ignore the return values.
        /// </summary>
        public delegate bool LPSHPCONTROL(bool value);
        public delegate bool LPSHPENDISSNOOZE(ENABLEDISABLESNOOZE value);
        public delegate bool LPSHPINVOKESNOOZE();
        public delegate bool LPSHPMANUALSENSSET(MANUALSENSITIVITY value);
        public delegate bool LPSHPSETAUTODISABLE(AutoDisableSetting value);
        public delegate bool LPSHPSETPEN(int value);
        public delegate bool LPSHPSETPENFEATURE(bool value);
        public delegate bool LPSHPSETPROXIMITYSENSORFEATURE(bool value);
        public delegate bool LPSHPSETTOUCHFEATURE(bool value);
        public delegate bool LPSHPSNOOZESET(SNOOZECTRLDATA value);


        internal static class NativeMethods
        {
            /// <summary>
            /// CharSet is left at its default, ANSI, so the runtime binds LoadLibraryEx to
            /// LoadLibraryExA and passes names as ANSI strings, the only form GetProcAddress
            /// accepts.
            /// </summary>
            [DllImport("kernel32.dll")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            public static extern IntPtr LoadLibraryEx(string lpLibFileName, IntPtr hFile, UInt32 dwFlags);

            [DllImport("kernel32.dll")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, String lpProcName);

            [DllImport("kernel32.dll")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            public static extern bool FreeLibrary(IntPtr hLibModule);
        }
        #endregion
    }
}
