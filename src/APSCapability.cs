namespace ThinkAPSAddin
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class for APS Feature and Capability information
    /// </summary>
    public class APSCapability
    {
        /// <summary>
        /// dll library handle
        /// </summary>
        private IntPtr lib_sensor_dll = IntPtr.Zero;

        /// <summary>
        /// load library flag
        /// </summary>
        public static readonly uint LOAD_LIBRARY_SEARCH_SYSTEM32 = 0x00000800;

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref bool">specified ref boolean type</typeparam>
        public delegate bool LPSHPGETPENABILITY(ref bool value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref bool">specified ref boolean type</typeparam>
        public delegate bool LPSHPGETPROXIMITYSENSORABILITY(ref bool value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref IntPtr">specified ref IntPtr type</typeparam>
        public delegate bool LPSHPGETROTATEMEDIAEXISTENCE(ref IntPtr value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref IntPtr">specified ref IntPtr type</typeparam>
        public delegate bool LPSHPGETSHOCKSTATUS(ref IntPtr value);

        /// <summary>
        /// signature type
        /// </summary>
        /// <typeparam name="ref bool">specified ref boolean type</typeparam>
        public delegate bool LPSHPGETTOUCHABILITY(ref bool value);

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
#pragma warning restore SA1600, SA1402 // Elements should be documented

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
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="APSCapability" /> class.
        /// </summary>
        public APSCapability()
        {
            // The driver file is picked by the bitness of this process, because a 32-bit process
            // cannot load a 64-bit library and a 64-bit process cannot load a 32-bit one.
            PayloadTypes.APSContractConstants constant = new PayloadTypes.APSContractConstants();
            string libraryName = Environment.Is64BitProcess ? constant.FilePath_APS_Driver_x64 : constant.FilePath_APS_Driver_x86;
            // When the file is absent the handle stays zero. Every query below then returns its
            // own fallback value instead of calling the driver.
            if (System.IO.File.Exists(libraryName) == false)
            {
                return;
            }

            this.lib_sensor_dll = IntPtr.Zero;
            // CharSet.None on the import binds LoadLibraryExA, so the path is passed as an ANSI
            // string. LOAD_LIBRARY_SEARCH_SYSTEM32 makes the loader search System32 for the
            // library's dependencies. A failed load returns zero, which the queries treat the same
            // as a missing file.
            this.lib_sensor_dll = NativeMethods.LoadLibraryEx(libraryName, IntPtr.Zero, LOAD_LIBRARY_SEARCH_SYSTEM32);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="APSCapability"/> class.
        /// </summary>
        ~APSCapability()
        {
            // The class is not disposable, so the library stays loaded until the garbage collector
            // finalizes the instance. Each instance holds one load reference of its own and
            // releases exactly that one here. Delegates built from its exports must not be called
            // after this runs.
            if (this.lib_sensor_dll != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(this.lib_sensor_dll);
            }
        }

        /// <summary>
        /// IsDriverInstalled
        /// </summary>
        /// <returns>true, if driver is installed</returns>
        public bool IsDriverInstalled()
        {
            bool status = false;
            try
            {
                PayloadTypes.APSContractConstants constant = new PayloadTypes.APSContractConstants();
                if (Environment.Is64BitProcess)
                {
                    // Only the file's existence is checked. This can be true even when the
                    // constructor's load failed, so it does not prove that the queries reach the
                    // driver. Any exception during the check leaves the result false.
                    status = File.Exists(constant.FilePath_APS_Driver_x64);
                }
                else
                {
                    status = File.Exists(constant.FilePath_APS_Driver_x86);
                }
            }
            catch
            {
            }

            return status;
        }

        /// <summary>
        /// Get Shock State From APS Driver
        /// </summary>
        /// <returns>return shock state</returns>
        private int GetShockStateFromAPSDriver()
        {
            // Zero is the fallback for an unloaded library or a missing export, and it may also be
            // a driver code, so callers cannot tell these cases apart.
            IntPtr value = IntPtr.Zero;
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return 0;
                }

                // The export is looked up on every call; nothing is cached between calls.
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetShockStatus");
                if (pFun == IntPtr.Zero)
                {
                    return 0;
                }

                // The delegate type carries no UnmanagedFunctionPointer attribute, so it uses the
                // platform default calling convention (stdcall on x86), which the export must
                // match.
                LPSHPGETSHOCKSTATUS GetShockStatus = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETSHOCKSTATUS)) as LPSHPGETSHOCKSTATUS;
                // The bool result is ignored. The value keeps zero unless the driver writes to it.
                GetShockStatus(ref value);
            }
            catch
            {
            }

            // This conversion sits outside the try. In a 64-bit process, a pointer-sized value
            // outside the Int32 range throws OverflowException to the caller.
            return value.ToInt32();
        }

        /// <summary>
        /// Get whether APS is turn on or off
        /// </summary>
        /// <returns>return true if APS is turn on else false</returns>
        public bool IsSensorWorking()
        {
            // The result stays false if reading the state throws, for example on the overflow from
            // GetShockStateFromAPSDriver.
            bool result = false;
            try
            {
                int rtn = this.GetShockStateFromAPSDriver();
                // Only codes 9 and 10 count as not working. Every other code counts as working,
                // including the 0 fallback.
                switch (rtn)
                {
                    case 9: // sensor not found
                        result = false;
                        break;
                    case 10: // Sensor broken
                        result = false;
                        break;
                    default:
                        result = true;
                        break;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// GetPenCapability
        /// </summary>
        /// <returns>return true if penCapability is available</returns>
        public bool GetPenCapability()
        {
            bool status = false;
            try
            {
                // Without a loaded library, no pen ability is reported.
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return false;
                }

                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetPenAbility");
                if (pFun == IntPtr.Zero)
                {
                    return false;
                }

                LPSHPGETPENABILITY GetPen = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETPENABILITY)) as LPSHPGETPENABILITY;
                // A bool passed by ref is marshalled as a 4-byte Win32 BOOL, so the export must
                // write a 32-bit value. The return value is ignored, and status stays false if
                // nothing is written.
                GetPen(ref status);
            }
            catch
            {
            }

            return status;
        }

        /// <summary>
        /// GetTouchCapability
        /// </summary>
        /// <returns>return true if touchCAapability is available</returns>
        public bool GetTouchCapability()
        {
            bool status = false;
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return false;
                }

                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetTouchAbility");
                if (pFun == IntPtr.Zero)
                {
                    return false;
                }

                LPSHPGETTOUCHABILITY GetTouch = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETTOUCHABILITY)) as LPSHPGETTOUCHABILITY;
                // This uses the same marshalling as the pen query: a 4-byte BOOL, with the return
                // value ignored and false if nothing is written.
                GetTouch(ref status);
            }
            catch
            {
            }

            return status;
        }

        /// <summary>
        /// GetPSensorCapability
        /// </summary>
        /// <returns>return true if pSensorCapability is available</returns>
        public bool GetPSensorCapability()
        {
            bool status = false;
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return false;
                }

                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetPsensorAbility");
                if (pFun == IntPtr.Zero)
                {
                    return false;
                }

                LPSHPGETPROXIMITYSENSORABILITY GetPSensor = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETPROXIMITYSENSORABILITY)) as LPSHPGETPROXIMITYSENSORABILITY;
                // This uses the same marshalling as the pen query: a 4-byte BOOL, with the return
                // value ignored and false if nothing is written.
                GetPSensor(ref status);
            }
            catch
            {
            }

            return status;
        }

        /// <summary>
        /// IsHDDmachine
        /// </summary>
        /// <returns>return hdd booting state</returns>
        public int IsHDDmachine()
        {
            // There are three distinct outcomes. The result is 0 when the library is not loaded or
            // the call throws, -1 when the export is missing, and otherwise whatever the driver
            // wrote.
            int status = 0;
            try
            {
                if (this.lib_sensor_dll == IntPtr.Zero)
                {
                    return 0;
                }

                IntPtr value = IntPtr.Zero;
                IntPtr pFun = NativeMethods.GetProcAddress(this.lib_sensor_dll, "ShockproofGetRotateMediaExistence");
                if (pFun == IntPtr.Zero)
                {
                    return -1;
                }

                LPSHPGETROTATEMEDIAEXISTENCE GetRotateMediaExistence = Marshal.GetDelegateForFunctionPointer(pFun, typeof(LPSHPGETROTATEMEDIAEXISTENCE)) as LPSHPGETROTATEMEDIAEXISTENCE;
                GetRotateMediaExistence(ref value);
                // Here the conversion is inside the try, so in a 64-bit process an out-of-range
                // value becomes 0 through the catch.
                status = value.ToInt32();
            }
            catch
            {
                status = 0;
            }

            return status;
        }
    }
}
