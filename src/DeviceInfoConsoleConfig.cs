/*
 * Exposes device-information commands to a developer console: Register hands the class type to the
 * command handler system, which picks up the static methods tagged with CommandHandler. Two
 * commands write the values held in DeviceInfoModel to the Unity log, one as a raw reflection dump
 * and one as a fixed list of tracking fields. Two others change the frame rate or the screen
 * resolution at runtime. Nothing here fills DeviceInfoModel, so the printed values are whatever it
 * holds when the command runs.
 */
namespace PELSALIA.AoK {
    using System.Text;
    using Opencoding.CommandHandlerSystem;
    using UnityEngine;

    public static class DeviceInfoConsoleConfig {
        public static void Register() {
            // Registration passes the type rather than an instance, which fits the handlers all
            // being static.
            CommandHandlers.RegisterCommandHandlers(typeof(DeviceInfoConsoleConfig));
        }


        [CommandHandler(Description = "Show device information provided by the DeviceInfoModel class")]
        private static void PrintDeviceInfoModel() {
            // GetFields() without binding flags returns only public fields, and GetValue(null)
            // reads them as statics; each field becomes a "Name: value" line, joined with
            // newlines.
            Debug.Log(string.Join("\n", System.Linq.Enumerable.Select(typeof(DeviceInfoModel).GetFields(), f => f.Name + ": " + f.GetValue(null))));
        }


        [CommandHandler(Description = "Shows data for the MOBILE_DEVICE_INFORMATION tracking event")]
        private static void DeviceInfoTracking() {
            // Most entries are preceded by AppendLine, so the logged text opens with a line break.
            var information = new StringBuilder();
            information.AppendLine().AppendFormat("os: {0}.", DeviceInfoModel.OS);
            information.AppendLine().AppendFormat("OS_VERSION: {0}.", DeviceInfoModel.OSVersion);
            information.AppendFormat("PRODUCT_MODEL: {0}.", DeviceInfoModel.ProductModel);
            information.AppendLine().AppendFormat("PRODUCT_BRAND: {0}.", DeviceInfoModel.ProductBrand);
            information.AppendLine().AppendFormat("PRODUCT_NAME: {0}.", DeviceInfoModel.ProductName);
            information.AppendLine().AppendFormat("PRODUCT_MANUFACTURER: {0}.", DeviceInfoModel.ProductManufacturer);
            // The same category value is logged twice: cast to int as the numeric deviceID, and as
            // its enum name for deviceType.
            information.AppendLine().AppendFormat("deviceID: {0}.", (int) DeviceInfoModel.DeviceCategory);
            information.AppendLine().AppendFormat("deviceType: {0}.", DeviceInfoModel.DeviceCategory);
            information.AppendLine().AppendFormat("deviceWorld: {0}.", "-");
            information.AppendLine().AppendFormat("deviceInterface: {0}.", "-");
            information.AppendLine().AppendFormat("deviceRealScaleFactor: {0}.", "-");
            information.AppendLine().AppendFormat("deviceDpiScaleFactor: {0}.", "-");
            information.AppendLine().AppendFormat("screenDPI: {0}.", DeviceInfoModel.DPI);
            information.AppendLine().AppendFormat("screenResolutionX: {0}.", DeviceInfoModel.Resolution.x);
            information.AppendLine().AppendFormat("screenResolutionY: {0}.", DeviceInfoModel.Resolution.y);
            information.AppendFormat("UniqueId: {0}.", DeviceInfoModel.UniqueId);
            information.AppendLine().AppendFormat("CPUArchitecture: {0}.", DeviceInfoModel.CPUArchitecture);
            information.AppendLine().AppendFormat("CPUProcessorCount: {0}.", DeviceInfoModel.CPUProcessorCount);
            information.AppendLine().AppendFormat("CPUMemorySize: {0}.", DeviceInfoModel.CPUMemorySize);
            information.AppendLine().AppendFormat("CPUFreeMemorySize: {0}.", DeviceInfoModel.CPUFreeMemorySize);
            information.AppendLine().AppendFormat("Is64Bit: {0}.", DeviceInfoModel.Is64Bit);
            information.AppendLine().AppendFormat("GPUName: {0}.", DeviceInfoModel.GPUName);
            information.AppendLine().AppendFormat("GPUVendor: {0}.", DeviceInfoModel.GPUVendor);
            information.AppendLine().AppendFormat("GPUVersion: {0}.", DeviceInfoModel.GPUVersion);
            information.AppendLine().AppendFormat("GPUMemorySize: {0}.", DeviceInfoModel.GPUMemorySize);
            // F2 rounds to two decimals in the current culture, so 6.127 logs as 6.13, or as 6,13
            // where the comma is the decimal separator.
            information.AppendLine().AppendFormat("screenSizeX: {0:F2}.", DeviceInfoModel.ScreenSizeCm.x);
            information.AppendLine().AppendFormat("screenSizeY: {0:F2}.", DeviceInfoModel.ScreenSizeCm.y);
            information.AppendLine().AppendFormat("Screen Diagonal (physical): {0:F2}.",
                                                  DeviceInfoModel.ScreenDiagonalInches);
            Debug.Log(information.ToString());
        }


        [CommandHandler(Description = "Sets the target fps for the device")]
        private static void DeviceSetupSetTargetFps(int amount) {
            // Values below 1 are raised to 1, so 0 or -5 both become 1, and the Unity value -1
            // (platform default rate) cannot be set through this command.
            if (amount < 1) {
                amount = 1;
            }

            Application.targetFrameRate = amount;
        }


        [CommandHandler(Description = "Sets the screen resolution (x,y).")]
        private static void DeviceSetupSetScreenSize(int sizeX, int sizeY) {
            // The third argument requests fullscreen; the sizes are passed on unchecked.
            Screen.SetResolution(sizeX, sizeY, true);
        }
    }
}
