/*
 * Holds the contract's fixed names and driver paths, and the JSON payload classes that
 * Newtonsoft.Json maps request and response bodies onto. A request nests settings two levels deep:
 * a list of SettingList, each holding key/value Setting entries. APSSettingsResponse holds a flat
 * Setting list instead. Constructors start every list empty, so a body that omits a list still
 * yields an empty, non-null one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace ThinkAPSAddin.PayloadTypes
{
    public sealed class APSContractConstants
    {
        private static APSContractConstants _contractConstants;
        /// <summary>
        /// Created on first access. Every instance carries the same fixed values, so callers that
        /// construct their own, as SetAPSSetting does, see identical data.
        /// </summary>
        public static APSContractConstants Get
        {
            get
            {
                return _contractConstants
                    ?? (_contractConstants = new APSContractConstants());
            }
        }

        public string ContractName { get; } = "SystemManagement.APS";
        public string ContractVersion { get; } = "2.0.0.0";

        public string CommandName_GetCapability { get; } = "Get-Capability";
        public string CommandName_SetSetting { get; } = "Set-APSSetting";
        public string CommandName_GetSetting { get; } = "Get-APSSetting";
        public string CommandName_SetSnoozeCommand { get; } = "Send-SnoozeCommand";
        public string CommandName_UnloadDriverDLL { get; } = "UnloadAPSDriver";

        public string DataType_CapabilityResponse { get; } = "CapabilityResponse";       
        public string DataType_CommonResponse { get; } = "CommonResponse";
        public string DataType_Response { get; } = "APSSettingsResponse";
        public string DataType_Request { get; } = "APSSettingsResponse";

        /// <summary>
        /// The KeyName values are the exact, case-sensitive key strings that handlers compare
        /// Setting.Key with and that capability entries are written under.
        /// </summary>
        public string KeyName_IsAPSInstalled { get; } = "IsAPSInstalled";
        public string KeyName_SensorStatus { get; } = "SensorStatus";
        public string KeyName_PenAbility { get; } = "PenAbility";
        public string KeyName_TouchAbility { get; } = "TouchAbility";
        public string KeyName_PSensorAbility { get; } = "PSensorAbility";
        public string KeyName_HDDNum { get; } = "HDD";
        public string KeyName_APSState { get; } = "IsAPSEnabled";
        public string KeyName_SensitivityRange { get; } = "SensitivityRange";
        public string KeyName_SensitivitySetting { get; } = "ManualSensitivitySetting";
        public string KeyName_AutoDisable { get; } = "AutoDisable";
        public string KeyName_SnoozeSetting { get; } = "SnoozeSetting";
        public string KeyName_SnoozeTimeSetting { get; } = "SnoozeTime";
        public string KeyName_PenSetting { get; } = "PenSetting";
        public string KeyName_PenDelaySetting { get; } = "PenDelayTime";
        public string KeyName_TouchSetting { get; } = "TouchSetting";
        public string KeyName_PSensorSetting { get; } = "PSensorSetting";

        /// <summary>
        /// SpecialFolder.System resolves to the Windows system directory. SetAPSSetting picks the
        /// 64-bit file name for a 64-bit process and the other name otherwise.
        /// </summary>
        public string FilePath_APS_Driver_x86 { get; } = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\Sensor.dll";
        public string FilePath_APS_Driver_x64 { get; } = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\Sensor64.dll";
    }

    public class APSSettingsRequest : Serialization<APSSettingsRequest>
    {
        private List<SettingList> itemsField;

        public APSSettingsRequest()
        {
            this.itemsField = new List<SettingList>();
        }

        /// <summary>
        /// Example body: {"SettingList":[{"Setting":[{"key":"SnoozeTime","value":"5"}]}]}. A JSON
        /// null here sets the list to null, which the handlers check for before looping.
        /// </summary>
        [JsonProperty("SettingList")]
        public List<SettingList> SettingList
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }

    public class SettingList
    {
        private List<Setting> settingField;

        public SettingList()
        {
            this.settingField = new List<Setting>();
        }

        [JsonProperty("Setting")]
        public List<Setting> Setting
        {
            get
            {
                return this.settingField;
            }
            set
            {
                this.settingField = value;
            }
        }
    }

    public class Setting
    {
        private string keyField;
        private string valueField;

        /// <summary>
        /// Key and Value are serialized in lowercase and stay null when absent from the JSON.
        /// Values arrive as strings, and each setter converts its own.
        /// </summary>
        [JsonProperty("key")]
        public string Key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }

        [JsonProperty("value")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    public class APSSettingsResponse : Serialization<APSSettingsResponse>
    {
        [JsonProperty("SettingList")]
        public List<Setting> SettingList { get; set; }
        public APSSettingsResponse()
        {
            this.SettingList = new List<Setting>();
        }
    }
}
