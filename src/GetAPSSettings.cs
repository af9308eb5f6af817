namespace ThinkAPSAddin
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class to retrieve values of various PROACTIVE settings
    /// </summary>
    public class GetAPSSettings
    {
        /// <summary>
        /// CMD enumeration
        /// </summary>
        public enum RequestType
        {
            /// <summary>
            /// Set request type cmd
            /// </summary>
            SetData = 0,

            /// <summary>
            /// Get request type cmd
            /// </summary>
            GetData = 1
        }

        /// <summary>
        /// enumeration for auto disable
        /// </summary>
        public enum AutoDisableSetting
        {
            /// <summary>
            /// enable automatic disable functinoality
            /// </summary>
            Enable,

            /// <summary>
            /// Disable automatic disable functionality
            /// </summary>
            Disable
        }

        /// <summary>
        /// dll library handle
        /// </summary>
        private IntPtr lib_sensor_dll = IntPtr.Zero;

        /// <summary>
        /// load library flag
        /// </summary>
        public static readonly uint LOAD_LIBRARY_SEARCH_SYSTEM32 = 0x00000800;

        /// <summary>
        /// Defines structure for MANUAL SENSITIVITY class
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class MANUALSENSITIVITY
        {
            /// <summary>
            /// CMD type
            /// </summary>
            public RequestType request_type;

            /// <summary>
            /// Sensitivity range
            /// </summary>
            public int range;

            /// <summary>
            /// Sensitivity value
            /// </summary>
            public int sensitivity;
        }

        /// <summary>
        /// Defines structure for ENABLEDISABLESNOOZE class
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ENABLEDISABLESNOOZE
        {
            /// <summary>
            /// CMD type
            /// </summary>
            public RequestType request_type;

            /// <summary>
            /// snoozing enable/disable state
            /// </summary>
            public int setting;
        }

        /// <summary>
        /// Defines structure for SNOOZECTRLDATA class
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SNOOZECTRLDATA
        {
            /// <summary>
            /// CMD type
            /// </summary>
            public RequestType request_type;

            /// <summary>
            /// initial delay to snooze
            /// </summary>
            public uint initial_delay_to_appear;

            /// <summary>
            /// snooze duration
            /// </summary>
            public uint snooze_time;
        }

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ENABLEDISABLESNOOZE">specified type</typeparam>
        public delegate bool LPSHPENDISSNOOZE(ENABLEDISABLESNOOZE value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="AutoDisableSetting">specified type</typeparam>
        public delegate bool LPSHPGETAUTODISABLE(ref AutoDisableSetting value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref ulong">specified ref ulong type</typeparam>
        public delegate bool LPSHPGETPEN(ref ulong value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref bool">specified ref boolean type</typeparam>
        public delegate bool LPSHPGETPENFEATURE(ref bool value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref bool">specified ref boolean type</typeparam>
        public delegate bool LPSHPGETPROXIMITYSENSORFEATURE(ref bool value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref IntPtr">specified ref IntPtr type</typeparam>
        public delegate bool LPSHPGETSHOCKSTATUS(ref IntPtr value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref bool">specified ref boolean type</typeparam>
        public delegate bool LPSHPGETTOUCHFEATURE(ref bool value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="MANUALSENSITIVITY">specified type</typeparam>
        public delegate bool LPSHPMANUALSENSSET(MANUALSENSITIVITY value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="SNOOZECTRLDATA">specified type</typeparam>
        public delegate bool LPSHPSNOOZESET(SNOOZECTRLDATA value);

        /// <summary>
        /// define native methods
        /// </summary>
        internal static class NativeMethods
        {
            /// <summary>
            /// dll for native method
            /// </summary>
            /// <param name="lpLibFileName">file name</param>
            /// <param name="hFile">file handle</param>
            /// <param name="dwFlags">flag</param>
            /// <returns>handled dll</returns>
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            [DllImport("kernel32.dll", SetLastError = false, CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "LoadLibraryEx")]
#pragma warning disable SA1600, SA1402 // Elements should be documented
            public static extern IntPtr LoadLibraryEx(string lpLibFileName, IntPtr hFile, uint dwFlags);

            /// <summary>
            /// <para>Retrieves the address of an exported function or variable from the specified dynamic-link library (DLL).</para>
            /// </summary>
            /// <param name="hModule">
            /// <para><c>[in]</c> A handle to the DLL module that contains the function or variable. The <c>LoadLibrary</c>, <c><see href="https://msdn.microsoft.com/en-us/library/windows/desktop/ms683200(v=vs.85).aspx">LoadLibraryEx</see></c>, <c><see href="https://msdn.microsoft.com/en-us/library/windows/desktop/aa383623(v=vs.85).aspx">LoadPackagedLibrary</see></c>, or <c><see href="https://msdn.microsoft.com/en-us/library/windows/desktop/ms683212(v=vs.85).aspx">GetModuleHandle</see></c> function returns this handle.</para>
            /// </param>
            /// <param name="lpProcName">
            /// <para><c>[in]</c> The function or variable name, or the function's ordinal value. If this parameter is an ordinal value, it must be in the low-order word; the high-order word must be zero.</para>
            /// </param>
            /// <returns>
            /// <para>If the function succeeds, the return value is the address of the exported function or variable.</para>
            /// <para>If the function fails, the return value is <c>NULL</c>. To get extended error information, call GetLastError.</para>
            /// </returns>
            /// <remarks>
            /// <para><c>GetProcAddress</c> requires the specified module to have been loaded by the currently running process. If the specified module is a DLL, <c>GetProcAddress</c> requires that the module contain the specified entry point. If not, the function fails. However, if the specified module is an executable (.exe) file, <c>GetProcAddress</c> can retrieve the address of a function or variable only if the executable file was linked with the /export option for the specified function or variable.</para>
            /// <para>If the specified entry point's name is exactly seven characters long and the first character is "?", <c>GetProcAddress</c> returns a zero. <c>GetProcAddress</c> returns a zero because this particular format is reserved for a future version of Windows. Toavoid this problem, publish your DLL's exports on eight or more characters.</para>
            /// <para>If <c>lpProcName</c> parameter specifies an ordinal, it must be in the low-order word; the high-order word must be zero, as shown in the following example:</para>
            /// <code>test.lib
            ///
            /// BOOL WINAPI TestFunc (VOID)
            /// {
            /// FARPROC f1 = GetProcAddress (hLib, (LPCSTR) 1212);
            /// }</code>
            /// <para>Your code can pass an ordinal value by using the MAKEINTRESOURCE macro.</para>
            /// <para>If the module does not export the version resource, for example Gdi32.dll, then GetProcAddress is not compatible with 64-bit systems. For more information, see About Version Resource.</para>
            /// </remarks>
            [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

            /// <summary>
            /// <para>Frees the loaded dynamic-link library (DLL) module and, if necessary, decrements its reference count. When the reference count reaches zero, the module is unloaded from the address space of the calling process and the handle is no longer valid.</para>
            /// </summary>
            /// <param name="hLibModule">
            /// <para><c>[in]</c> Handle to the loaded library module. The <c>LoadLibrary</c>, <c><see href="https://msdn.microsoft.com/en-us/library/windows/desktop/ms683200(v=vs.85).aspx">LoadLibraryEx</see></c>, <c><see href="https://msdn.microsoft.com/en-us/library/windows/desktop/aa383623(v=vs.85).aspx">LoadPackagedLibrary</see></c>, or <c><see href="https://msdn.microsoft.com/en-us/library/windows/desktop/ms683212(v=vs.85).aspx">GetModuleHandle</see></c> function returns this handle.</para>
            /// </param>
            /// <returns>
            /// <para>If the function succeeds, the return value is nonzero.</para>
            /// <para>If the function fails, the return value is zero. To get extended error information, call GetLastError.</para>
            /// </returns>
            /// <remarks>
            /// <para>Because <c>FreeLibrary</c> decrements the reference count of the loaded dynamic-link library (DLL), a process should call <c>FreeLibrary</c> once for each time that it called LoadLibrary using that same DLL.</para>
            /// <para><c>FreeLibrary</c> can return without calling <c><see href="https://docs.microsoft.com/en-us/windows/desktop/DLLs/dynamic-link-library-entry-point-function">DllMain</see></c> in two cases:</para>
            /// <para>1. If the module handle is invalid.</para>
            /// <para>2. If two threads called FreeLibrary while a third thread is busy calling Loadlibrary on the same module. In this case, the module will probably be freed twice. However, one free might occur during another thread's call to LoadLibrary and before that call returns. In this case, LoadLibrary fails and GetLastError returns ERROR_INVALID_HANDLE.</para>
            /// <para>If a DLL simplementscheck-by-delete support, then FreeLibrary will not destroy a DLL until all handles are completely destroyed.</para>
            /// </remarks>
            [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            public static extern bool FreeLibrary(IntPtr hLibModule);
#pragma warning restore SA1600, SA1402 // Elements should be documented
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetAPSSettings" /> class.
        /// </summary>
        public GetAPSSettings()
        {
            // The driver file is picked by the bitness of this process, because a library of the
            // other bitness cannot be loaded into it.
            PayloadTypes.APSContractConstants constant = new PayloadTypes.APSContractConstants();
            string libraryName = Environment.Is64BitProcess ? constant.FilePath_APS_Driver_x64 : constant.FilePath_APS_Driver_x86;
            // When the file is absent the handle stays zero, and every getter returns its fallback
            // setting value.
            if (System.IO.File.Exists(libraryName) == false)
            {
                return;
            }

            this.lib_sensor_dll = IntPtr.Zero;
            // CharSet.None binds LoadLibraryExA, so the path is passed as ANSI. The System32 flag
            // makes the loader search System32 for the library's dependencies. A failed load
            // leaves the handle zero, which is the same state as a missing file.
            this.lib_sensor_dll = NativeMethods.LoadLibraryEx(libraryName, IntPtr.Zero, LOAD_LIBRARY_SEARCH_SYSTEM32);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="GetAPSSettings" /> class.
        /// </summary>
        ~GetAPSSettings()
        {
            // The class is not disposable, so the library is released only when the garbage
            // collector finalizes the instance. Each instance frees exactly the one reference it
            // loaded. Delegates built from its exports must not be called after this runs.
            if (this.lib_sensor_dll != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(this.lib_sensor_dll);
            }
        }

        /// <summary>
        /// return shock status
        /// </summary>
        /// <returns>return shock status</returns>
        private int GetShockStateFromAPSDriver()
        {
            IntPtr value = IntPtr.Zero;
            try
            {
                // Zero is returned both for an unloaded library and for a missing export.
                // IsEnabled maps it to TRUE like any other unlisted code.
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return 0;
                }

                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetShockStatus");
                if (pFun == IntPtr.Zero)
                {
                    return 0;
                }

                // The delegate has no UnmanagedFunctionPointer attribute, so it uses the platform
                // default calling convention (stdcall on x86), which the export must match.
                LPSHPGETSHOCKSTATUS GetShockStatus = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETSHOCKSTATUS)) as LPSHPGETSHOCKSTATUS;
                // The bool result is ignored. The value keeps zero unless the driver writes to it.
                GetShockStatus(ref value);
            }
            catch
            {
            }

            // This conversion is outside the try. An out-of-range pointer-sized value in a 64-bit
            // process throws OverflowException, which IsEnabled catches.
            return value.ToInt32();
        }

        /// <summary>
        /// Get whether APS is turn on or off
        /// </summary>
        /// <returns>return setting object, if APS is turn on else return setting object with false value</returns>
        public ThinkAPSAddin.PayloadTypes.Setting IsEnabled()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_APSState;
            setting.Value = "False";
            try
            {
                int rtn = this.GetShockStateFromAPSDriver();
                // There are four possible results. Code 8 gives FALSE, 9 gives SENSOR_NONE and 10
                // gives SENSOR_BROKEN. Any other code, including the 0 fallback, gives TRUE. A
                // reader that expects only TRUE or FALSE must also handle the two sensor strings.
                switch (rtn)
                {
                    case 8: // Sensor initializing or Sensing action disabled
                        setting.Value = "FALSE";
                        break;
                    case 9: // Sensor not found
                        setting.Value = "SENSOR_NONE";
                        break;
                    case 10: // Sensor broken
                        setting.Value = "SENSOR_BROKEN";
                        break;
                    default:
                        setting.Value = "TRUE";
                        break;
                }
            }
            catch
            {
                // This is reached, among other cases, on the overflow thrown by the conversion in
                // GetShockStateFromAPSDriver.
                setting.Value = "FALSE";
            }

            return setting;
        }

        /// <summary>
        /// Retrieves Sensitivity setting
        /// </summary>
        /// <returns>return Sensitivity setting as an integer value wrapped in setting object</returns>
        public ThinkAPSAddin.PayloadTypes.Setting GetSensitivitySetting()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_SensitivitySetting;
            // "2" is returned when the library or the export is unavailable, or when the call
            // throws.
            setting.Value = "2";
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return setting;
                }

                // Field order and types must match the native structure, because the class has
                // sequential layout and is handed to the export as a pointer to that layout. The
                // same export serves both reads and writes, and request_type selects between them;
                // GetData is 1 and SetData is 0.
                MANUALSENSITIVITY MANUALSENS = new MANUALSENSITIVITY();
                MANUALSENS.request_type = RequestType.GetData;
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofManualSensitivitySetting");
                if (pFun == IntPtr.Zero)
                {
                    return setting;
                }

                LPSHPMANUALSENSSET sensitivitySetting = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPMANUALSENSSET)) as LPSHPMANUALSENSSET;
                // The bool result is ignored. If the driver writes nothing, sensitivity stays 0
                // and "0" is returned instead of the "2" fallback.
                sensitivitySetting(MANUALSENS);
                setting.Value = MANUALSENS.sensitivity.ToString();
            }
            catch
            {
            }

            return setting;
        }

        /// <summary>
        /// GetSensitivityRange
        /// </summary>
        /// <returns>return setting object with sensitivity range</returns>
        public ThinkAPSAddin.PayloadTypes.Setting GetSensitivityRange()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_SensitivityRange;
            // "4" is returned when the library or the export is unavailable, or when the call
            // throws.
            setting.Value = "4";
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return setting;
                }

                MANUALSENSITIVITY MANUALSENS = new MANUALSENSITIVITY();
                MANUALSENS.request_type = RequestType.GetData;
                // This uses the same export and request as GetSensitivitySetting. Each getter
                // makes its own call, so range and sensitivity come from two separate reads.
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofManualSensitivitySetting");
                if (pFun == IntPtr.Zero)
                {
                    return setting;
                }

                LPSHPMANUALSENSSET sensitivitySetting = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPMANUALSENSSET)) as LPSHPMANUALSENSSET;
                sensitivitySetting(MANUALSENS);
                setting.Value = MANUALSENS.range.ToString();
            }
            catch
            {
            }

            return setting;
        }

        /// <summary>
        /// GetAutoDisableSetting
        /// </summary>
        /// <returns>return setting object with GetAutoDisableSetting value</returns>
        public ThinkAPSAddin.PayloadTypes.Setting GetAutoDisableSetting()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_AutoDisable;
            setting.Value = "false";
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return setting;
                }

                // Enable is 0 and Disable is 1, and the enum is marshalled by reference as a
                // 32-bit int. Starting at Enable means that an export which writes nothing yields
                // "True".
                AutoDisableSetting value = AutoDisableSetting.Enable;
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetAutoDisable");
                if (pFun == IntPtr.Zero)
                {
                    return setting;
                }

                LPSHPGETAUTODISABLE GetShockAutoDisable = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETAUTODISABLE)) as LPSHPGETAUTODISABLE;
                GetShockAutoDisable(ref value);
                // bool.ToString gives "True" or "False", while the fallback above is lowercase
                // "false". The result is "True" only when the driver reports Enable (0).
                setting.Value = (value == AutoDisableSetting.Enable).ToString();
            }
            catch
            {
            }

            return setting;
        }

        /// <summary>
        /// GetSnoozeSetting
        /// </summary>
        /// <returns>return setting object with snoozing setting value</returns>
        public ThinkAPSAddin.PayloadTypes.Setting GetSnoozeSetting()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_SnoozeSetting;
            setting.Value = "false";
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return setting;
                }

                ENABLEDISABLESNOOZE snoozeAvailable = new ENABLEDISABLESNOOZE();
                // GetData selects the read form of this export; the setting field is read only
                // after the call.
                snoozeAvailable.request_type = RequestType.GetData;
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofEnableDisableSnooze");
                if (pFun == IntPtr.Zero)
                {
                    return setting;
                }

                LPSHPENDISSNOOZE enableDisableSnooze = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPENDISSNOOZE)) as LPSHPENDISSNOOZE;
                enableDisableSnooze(snoozeAvailable);
                // Convert.ToBoolean maps any nonzero int to true. For example, 0 gives "False",
                // and both 1 and 2 give "True".
                setting.Value = System.Convert.ToBoolean(snoozeAvailable.setting).ToString();
            }
            catch
            {
            }

            return setting;
        }

        /// <summary>
        /// GetSnoozeTime
        /// </summary>
        /// <returns>return setting object with snooze time value</returns>
        public ThinkAPSAddin.PayloadTypes.Setting GetSnoozeTime()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_SnoozeTimeSetting;
            // The fallback "60" is returned unchanged when the library or export is missing, or
            // when the call throws. It is on the raw scale, not the divided scale used in the
            // switch below.
            setting.Value = "60"; // Default value
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return setting;
                }

                // Only snooze_time is read after the call; initial_delay_to_appear is ignored.
                SNOOZECTRLDATA SNOOZEDATA = new SNOOZECTRLDATA();
                SNOOZEDATA.request_type = RequestType.GetData;
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofSnoozeSetting");
                if (pFun == IntPtr.Zero)
                {
                    return setting;
                }

                LPSHPSNOOZESET snoozeSetting = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPSNOOZESET)) as LPSHPSNOOZESET;
                snoozeSetting(SNOOZEDATA);
                // Recognised values are divided by 60, so 30 gives "0.5" and 120 gives "2". Any
                // other value reads as "0.5", the same as 30.
                switch (SNOOZEDATA.snooze_time)
                {
                    case 30:
                        setting.Value = "0.5";
                        break;
                    case 60:
                        setting.Value = "1";
                        break;
                    case 120:
                        setting.Value = "2";
                        break;
                    case 180:
                        setting.Value = "3";
                        break;
                    default:
                        setting.Value = "0.5";
                        break;
                }
            }
            catch
            {
            }

            return setting;
        }

        /// <summary>
        /// GetPenSetting
        /// </summary>
        /// <returns>return setting object with pen state value</returns>
        public ThinkAPSAddin.PayloadTypes.Setting GetPenSetting()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_PenSetting;
            setting.Value = "false";
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return setting;
                }

                // A bool passed by ref is marshalled as a 4-byte Win32 BOOL, so the export must
                // write a 32-bit value. If nothing is written, the result is "False".
                bool penSetting = false;
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetPenFeature");
                if (pFun == IntPtr.Zero)
                {
                    return setting;
                }

                LPSHPGETPENFEATURE getPenSetting = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETPENFEATURE)) as LPSHPGETPENFEATURE;
                // The return value is ignored; only the written bool decides the result.
                getPenSetting(ref penSetting);
                setting.Value = penSetting.ToString();
            }
            catch
            {
            }

            return setting;
        }

        /// <summary>
        /// GetPenDelayTime
        /// </summary>
        /// <returns>return setting object with pen delay value</returns>
        public ThinkAPSAddin.PayloadTypes.Setting GetPenDelayTime()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_PenDelaySetting;
            // "0" is returned when the library or the export is unavailable, or when the call
            // throws.
            setting.Value = "0";
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return setting;
                }

                // The export must write a 64-bit value, because a ulong passed by reference is 8
                // bytes.
                ulong value = 0;
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetPenDelayTime");
                if (pFun == IntPtr.Zero)
                {
                    return setting;
                }

                LPSHPGETPEN getPenDelayTime = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETPEN)) as LPSHPGETPEN;
                getPenDelayTime(ref value);
                // Recognised values are divided by 1000, so 5000 gives "5" and 10000 gives "10".
                // Every other nonzero value, for example 15000 or 20000, reads as "15".
                switch (value)
                {
                    case 0:
                        setting.Value = "0";
                        break;
                    case 5000:
                        setting.Value = "5";
                        break;
                    case 10000:
                        setting.Value = "10";
                        break;
                    default:
                        setting.Value = "15";
                        break;
                }
            }
            catch
            {
            }

            return setting;
        }

        /// <summary>
        /// GetTouchSetting
        /// </summary>
        /// <returns>return setting object with touch state value</returns>
        public ThinkAPSAddin.PayloadTypes.Setting GetTouchSetting()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_TouchSetting;
            setting.Value = "false";
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return setting;
                }

                // A bool passed by ref is marshalled as a 4-byte BOOL. If the export writes
                // nothing, the result is "False".
                bool touchSetting = false;
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetTouchFeature");
                if (pFun == IntPtr.Zero)
                {
                    return setting;
                }

                LPSHPGETTOUCHFEATURE getTouchSetting = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETTOUCHFEATURE)) as LPSHPGETTOUCHFEATURE;
                // The return value is ignored; only the written bool decides the result.
                getTouchSetting(ref touchSetting);
                setting.Value = touchSetting.ToString();
            }
            catch
            {
            }

            return setting;
        }

        /// <summary>
        /// GetPSensorSetting
        /// </summary>
        /// <returns>return setting object with GetPSensorSetting setting</returns>
        public ThinkAPSAddin.PayloadTypes.Setting GetPSensorSetting()
        {
            ThinkAPSAddin.PayloadTypes.Setting setting = new ThinkAPSAddin.PayloadTypes.Setting();
            setting.Key = PayloadTypes.APSContractConstants.Get.KeyName_PSensorSetting;
            setting.Value = "false";
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return setting;
                }

                // A bool passed by ref is marshalled as a 4-byte BOOL. If the export writes
                // nothing, the result is "False".
                bool pSensorSetting = false;
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetPsensorFeature");
                if (pFun == IntPtr.Zero)
                {
                    return setting;
                }

                LPSHPGETPROXIMITYSENSORFEATURE GetPSensorSetting = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETPROXIMITYSENSORFEATURE)) as LPSHPGETPROXIMITYSENSORFEATURE;
                // The return value is ignored; only the written bool decides the result.
                GetPSensorSetting(ref pSensorSetting);
                setting.Value = pSensorSetting.ToString();
            }
            catch
            {
            }

            return setting;
        }
    }
}
