namespace PELSALIA.AoK {
    using Generated;
    using System;
    using System.Diagnostics;
    using UnityEngine;

    /// <summary>
    /// Request information that is used to determine the client specs and features.
    ///
    /// There is a hierarchy of device - system - processor - memory - graphics.
    /// 
    /// The term "device" refers to the entire product, such as "iPhone 4S" or
    /// "Samsung Galaxy Tab".
    /// 
    /// "System" refers to the operating system and version, including the
    /// version of Unity Player in use.
    /// 
    /// "Memory" includes both physical memory (system RAM) and texture memory
    /// (VRAM) or graphics memory mapped into the CPU address space in some way.
    /// </summary>
    public static class DeviceInfoService {
        /// <summary>
        /// Set from Configurations.Device on the first Initialize. The screen and frame rate steps
        /// read it.
        /// </summary>
        private static DeviceConfiguration deviceConfiguration;
        private static bool isInitialized;

        /// <summary>
        /// Determine if the running device has an onscreen notch.
        /// </summary>
        /// <value>True if there is a notch, otherwise false.</value>
        public static bool DeviceHasNotch { get; private set; }

        /// <summary>
        /// Do initialization. Must be called first. 
        /// </summary>
        /// <returns>
        /// A promise that is resolved when initialization is complete. 
        /// </returns>
        public static IPromise Initialize() {
            // The loading state is set even on repeated calls, so the step is still reported when
            // collection is skipped.
            LoadingService.SetCurrentState(InitializationStep.DeviceInfo);
            var promise = new Promise();

            // Later calls return an already-resolved promise and collect nothing.
            if (isInitialized) {
                promise.Resolve();
                return promise;
            }

            deviceConfiguration = Configurations.Device;

            // A failure is only logged. The CPU step below still reads Meminfo.minf.
            if (!Meminfo.getMemInfo()) {
                UnityEngine.Debug.Log("Could not get Memory Info");
            }
            
            Meminfo.gc_Collect();


            // Order matters: InitScreenInfo and ResetTargetFPS need deviceConfiguration assigned
            // above.
            InitProductInfo();
            InitOSInfo();
            InitScreenInfo();
            InitNotchDetection();
            InitCPUInfo();
            InitGPUInfo();
            ResetTargetFPS();

            promise.Resolve();
            isInitialized = true;
            return promise;
        }

        private static void InitProductInfo() {
            DeviceInfoModel.ProductModel = ProductValueHelper.GetProductModel();
            DeviceInfoModel.ProductBrand = ProductValueHelper.GetProductBrand();
            DeviceInfoModel.ProductName = ProductValueHelper.GetProductName();
            DeviceInfoModel.ProductManufacturer = ProductValueHelper.GetProductManufacturer();
            DeviceInfoModel.AndroidDevice = ProductValueHelper.GetAndroidDevice();
        }

        private static void InitOSInfo() {
            DeviceInfoModel.OS = SystemInfo.operatingSystem;
            DeviceInfoModel.OSVersion = OSHelper.GetVersion();
        }

        private static void InitScreenInfo() {
            DeviceInfoModel.FallbackDPI = deviceConfiguration.FallbackDPI;
            DeviceInfoModel.ReferenceCameraResolution = deviceConfiguration.ReferenceCameraResolution;

            DisplayMetricsHelper.SetDisplayMetrics();
            // The category reads the diagonal only after the display metrics have been set.
            DeviceInfoModel.DeviceCategory =
                DeviceCategoryHelper.GetDeviceCategory(DeviceInfoModel.ScreenDiagonalInches);

            DeviceInfoModel.UniqueId = SystemInfoUtils.GetPlainDeviceUniqueIdentifier();
        }

        private static void InitCPUInfo() {
            DeviceInfoModel.CPUArchitecture = SystemInfo.processorType;
            DeviceInfoModel.CPUProcessorCount = SystemInfo.processorCount;
            DeviceInfoModel.CPUMemorySize = SystemInfo.systemMemorySize;
            DeviceInfoModel.CPUFreeMemorySize = -1;

            // The raw value is divided by 1024 and rounded, e.g. 3,981,312 becomes 3888.
            DeviceInfoModel.CPUMemorySize = Mathf.RoundToInt(Meminfo.minf.memtotal / 1024f);

            DeviceInfoModel.CPUFreeMemorySize = Mathf.RoundToInt(Meminfo.minf.memfree / 1024f);

            

            // An 8-byte pointer size means the process runs as 64-bit.
            DeviceInfoModel.Is64Bit = IntPtr.Size == 8;
        }

        private static void InitGPUInfo() {
            DeviceInfoModel.GPUName = SystemInfo.graphicsDeviceName;
            DeviceInfoModel.GPUVendor = SystemInfo.graphicsDeviceVendor;
            DeviceInfoModel.GPUVersion = SystemInfo.graphicsDeviceVersion;
            DeviceInfoModel.GPUMemorySize = SystemInfo.graphicsMemorySize;
            DeviceInfoModel.IsMultiThreadedRendering = SystemInfo.graphicsMultiThreaded;
            DeviceInfoModel.ShaderLevel = SystemInfo.graphicsShaderLevel;
        }

        /// <summary>
        /// Calls to this method are removed from builds that lack the UNITY_IOS symbol.
        /// </summary>
        [Conditional("UNITY_IOS")]
        private static void InitNotchDetection() { }

        private static void ResetTargetFPS() {
            // Applies the configured release frame rate. The console FPS command can change it
            // afterwards.
            Application.targetFrameRate = deviceConfiguration.ReleaseFPS;
        }


        public static string GetDeviceBrand() {
            return DeviceInfoModel.ProductBrand;
        }
    }
}
