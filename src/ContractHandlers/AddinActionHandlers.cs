/*
 * Implements the handlers for the APS contract: a capability query that reports driver, sensor,
 * pen, touch, proximity-sensor and HDD values, and two setters that parse a JSON settings request
 * and apply each entry through a newly created SetAPSSetting. Each handler has the
 * RequestDispatcher.CommandHandler signature and is exposed as a static readonly delegate field
 * that the dispatcher's map points to. None of them uses progressCallback. Results go back in a
 * Response whose Payload is JSON. An exception thrown inside a handler's try block becomes
 * ErrorCode Unknown with no payload.
 */
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.SerializeUtil;
using ThinkAPSAddin.PayloadTypes;
using ThinkAPSAddin.Entry;
using System;
using System.Linq;

namespace ThinkAPSAddin.ContractHandlers
{
    public static class CommonCommand
    {
        public static readonly RequestDispatcher.CommandHandler GetCapabilityCommand = new RequestDispatcher.CommandHandler(CapabilityHandler);
        /// <summary>
        /// Builds six key/value entries in a fixed order. Only IsDriverInstalled is queried in
        /// every case. When it is false, the other probes are skipped and their values fall back to
        /// the literal "false", or "-99" for the HDD key. Example: with no driver, IsAPSInstalled
        /// is "False", because bool.ToString is capitalized, while SensorStatus is "false".
        /// </summary>
        public static Response CapabilityHandler(string payload, Action<Response> progressCallback = null)
        {
            Response rs = new Response();

            try
            {
                APSCapability capability = new APSCapability();
                CapabilityResponse cr = new CapabilityResponse();
                bool isInstalled = capability.IsDriverInstalled();

                Capability responseCapability = new Capability();
                responseCapability.Key = APSContractConstants.Get.KeyName_IsAPSInstalled;
                responseCapability.Value = isInstalled.ToString();
                cr.CapabilityList.Add(responseCapability);

                responseCapability = new Capability();
                responseCapability.Key = APSContractConstants.Get.KeyName_SensorStatus;
                responseCapability.Value = isInstalled ? capability.IsSensorWorking().ToString() : "false";
                cr.CapabilityList.Add(responseCapability);

                responseCapability = new Capability();
                responseCapability.Key = APSContractConstants.Get.KeyName_PenAbility;
                responseCapability.Value = isInstalled ? capability.GetPenCapability().ToString() : "false";
                cr.CapabilityList.Add(responseCapability);

                responseCapability = new Capability();
                responseCapability.Key = APSContractConstants.Get.KeyName_TouchAbility;
                responseCapability.Value = isInstalled ? capability.GetTouchCapability().ToString() : "false";
                cr.CapabilityList.Add(responseCapability);

                responseCapability = new Capability();
                responseCapability.Key = APSContractConstants.Get.KeyName_PSensorAbility;
                responseCapability.Value = isInstalled ? capability.GetPSensorCapability().ToString() : "false";
                cr.CapabilityList.Add(responseCapability);

                responseCapability = new Capability();
                responseCapability.Key = APSContractConstants.Get.KeyName_HDDNum;
                responseCapability.Value = isInstalled ? capability.IsHDDmachine().ToString() : "-99";
                cr.CapabilityList.Add(responseCapability);

                // Serializes as {"CapabilityList":[{"key":...,"value":...},...]}. ErrorDesc is set
                // only on this path, so a failed call carries no "Success" text.
                rs.Payload = cr.ToJson();
                rs.ErrorDesc = "Success";
            }
            catch (Exception)
            {
                // An exception from any probe discards the entries gathered so far, and the caller
                // gets only the error code.
                rs.ErrorCode = (int)ErrorCodeType.Unknown;
            }                     

            return rs;
        }
    }

    public static class APSSetCommand
    {
        public static readonly RequestDispatcher.CommandHandler SetCommand = new RequestDispatcher.CommandHandler(SetHandler);
        public static readonly RequestDispatcher.CommandHandler InvokeSnoozeCommand = new RequestDispatcher.CommandHandler(InvokeSnoozeCommandHandler);
        /// <summary>
        /// Expects JSON like {"SettingList":[{"Setting":[{"key":"PenSetting","value":"true"}]}]},
        /// and only the first SettingList entry is read. Each key is compared with the constant
        /// names and sent to one SetAPSSetting setter, while unknown keys are skipped. One
        /// SetAPSSetting, and so one driver load, serves every setting in the request.
        /// </summary>
        public static Response SetHandler(string payload, Action<Response> progressCallback = null)
        {
            Response rs = new Response();
            ErrorCodeType errorCode = ErrorCodeType.Unknown;
            int ret = 0;
            SetAPSSetting m_SetAPSSetting = new SetAPSSetting();
            try
            {
                // A null or empty payload returns at once with ErrorCode Unknown, no payload and
                // no ErrorDesc.
                if (string.IsNullOrEmpty(payload))
                {
                    rs.ErrorCode = (int)errorCode;
                    return rs;
                }
                
                APSSettingsRequest request = Serialization<APSSettingsRequest>.FromJson(payload);
                // If SettingList is present but empty, FirstOrDefault returns null and reading
                // .Setting throws, which the catch turns into ErrorCode Unknown.
                if (request != null && request.SettingList != null)
                {
                    foreach (Setting setting in request.SettingList.FirstOrDefault().Setting)
                    {
                        // earlier keeps the code left by the previous settings, so the reset after
                        // the key chain can restore it.
                        int earlier = ret;
                        if (setting.Key == APSContractConstants.Get.KeyName_APSState)
                        {
                            ret = m_SetAPSSetting.SetAPSState(setting.Value);
                        }
                        else if (setting.Key == APSContractConstants.Get.KeyName_SensitivitySetting)
                        {
                            ret = m_SetAPSSetting.SetSensitivitySetting(setting.Value);
                        }
                        else if (setting.Key == APSContractConstants.Get.KeyName_AutoDisable)
                        {
                            ret = m_SetAPSSetting.SetAutoDisableSetting(setting.Value);
                        }
                        else if (setting.Key == APSContractConstants.Get.KeyName_SnoozeSetting)
                        {
                            ret = m_SetAPSSetting.SetSnoozeSetting(setting.Value);
                        }
                        else if (setting.Key == APSContractConstants.Get.KeyName_SnoozeTimeSetting)
                        {
                            ret = m_SetAPSSetting.SetSnoozeTimeSetting(setting.Value);
                        }
                        else if (setting.Key == APSContractConstants.Get.KeyName_PenSetting)
                        {
                            ret = m_SetAPSSetting.SetPenSetting(setting.Value);
                        }
                        else if (setting.Key == APSContractConstants.Get.KeyName_PenDelaySetting)
                        {
                            ret = m_SetAPSSetting.SetPenDelaySetting(setting.Value);
                        }
                        else if (setting.Key == APSContractConstants.Get.KeyName_TouchSetting)
                        {
                            ret = m_SetAPSSetting.SetTouchSetting(setting.Value);
                        }
                        else if (setting.Key == APSContractConstants.Get.KeyName_PSensorSetting)
                        {
                            ret = m_SetAPSSetting.SetPSensorSetting(setting.Value);
                        }
                        // Example: three settings returning 0, -2 and 0 leave ret at 0, then -2,
                        // then still -2, because a nonzero earlier value wins over the new result.
                        ret = earlier != 0 ? earlier : ret;
                    }
                }

                CommonResponse cr = new CommonResponse();
                // The first failure, such as -1, is reported; later settings are still applied.
                // With no matching key the value is 0.
                cr.Value = ret.ToString();

                rs.Payload = cr.ToJson();
                rs.ErrorDesc = "Success";
            }
            catch (Exception)
            {
                rs.ErrorCode = (int)ErrorCodeType.Unknown;
            }

            return rs;
        }
    
        /// <summary>
        /// Takes the same request shape as SetHandler, but only the SnoozeTime key has an effect:
        /// its value goes to InvokeSnooze, which stores it and starts a snooze. Other keys leave
        /// the code unchanged. If several SnoozeTime entries appear, each one is invoked and the
        /// first nonzero code is kept.
        /// </summary>
        public static Response InvokeSnoozeCommandHandler(string payload, Action<Response> progressCallback = null)
        {
            Response rs = new Response();
            ErrorCodeType errorCode = ErrorCodeType.Unknown;
            int ret = 0;
            SetAPSSetting m_SetAPSSetting = new SetAPSSetting();
            try
            {
                if (string.IsNullOrEmpty(payload))
                {
                    rs.ErrorCode = (int)errorCode;
                    return rs;
                }
                
                APSSettingsRequest request = Serialization<APSSettingsRequest>.FromJson(payload);
                if (request != null && request.SettingList != null)
                {
                    foreach (Setting setting in request.SettingList.FirstOrDefault().Setting)
                    {
                        int earlier = ret;
                        if (setting.Key == APSContractConstants.Get.KeyName_SnoozeTimeSetting)
                        {
                            ret = m_SetAPSSetting.InvokeSnooze(setting.Value);
                        }
                        ret = earlier != 0 ? earlier : ret;
                    }
                }

                CommonResponse cr = new CommonResponse();
                // Serialized as {"ErrorCode":"0"} on success, or the first failing code, such as
                // "-2" when no driver library is loaded.
                cr.Value = ret.ToString();

                rs.Payload = cr.ToJson();
                rs.ErrorDesc = "Success";
            }
            catch (Exception)
            {
                rs.ErrorCode = (int)ErrorCodeType.Unknown;
            }

            return rs;
        }
    }
}
