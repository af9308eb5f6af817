/*
 * Answers a get request by reading ten APS settings concurrently and returning them as a JSON
 * settings list. GetHandler ignores its payload and callback, blocks on RunGetSettingTasks, copies
 * each Setting into an APSSettingsResponse and serializes it. Any exception, including a failed
 * task, yields the Unknown error code and leaves the payload unset. GetCommand exposes GetHandler
 * as the dispatcher's delegate.
 */
using System;
using System.Threading.Tasks;
using Evritra.VantageService.Utilities.Contract;
using ThinkAPSAddin.Entry;
using ThinkAPSAddin.PayloadTypes;
using APSTasks = ThinkAPSAddin.GetAPSSettings;

namespace ThinkAPSAddin.ContractHandlers
{
    public static class APSGetCommand
    {
        public static Response GetHandler(string payload, Action<Response> progressCallback = null)
        {
            var returnResponse = new Response();
            try
            {
                var responsePayload = new APSSettingsResponse();

                // Result blocks the calling thread and wraps any task failure in an
                // AggregateException, which the catch below handles.
                var result = RunGetSettingTasks().Result;

                foreach (var item in result)
                    responsePayload.SettingList.Add(item);

                returnResponse.Payload = responsePayload.ToJson();

                returnResponse.ErrorDesc = "Success";
            }
            catch (Exception)
            {
                returnResponse.ErrorCode = (int) ErrorCodeType.Unknown;
            }

            return returnResponse;
        }

        private static async Task<Setting[]> RunGetSettingTasks()
        {
             // One instance is shared by all ten tasks, so its methods run concurrently on the
             // same object.
             var getAPSSettingsTask = new APSTasks();

            //PSensor
            var tStatus = Task.Run(() => getAPSSettingsTask.IsEnabled());
            var tSensitivity = Task.Run(() => getAPSSettingsTask.GetSensitivitySetting());
            var tSensitivityRange = Task.Run(() => getAPSSettingsTask.GetSensitivityRange());
            var tAutoDisable = Task.Run(() => getAPSSettingsTask.GetAutoDisableSetting());
            var tSnooze = Task.Run(() => getAPSSettingsTask.GetSnoozeSetting());
            var tSnoozeTime = Task.Run(() => getAPSSettingsTask.GetSnoozeTime());

            //Pen
            var tPenStatus = Task.Run(() => getAPSSettingsTask.GetPenSetting());
            var tPenDelay = Task.Run(() => getAPSSettingsTask.GetPenDelayTime());

            //Touch
            var tTouchSetting = Task.Run(() => getAPSSettingsTask.GetTouchSetting());

            //PSensor role
            var tPSensorStatus = Task.Run(() => getAPSSettingsTask.GetPSensorSetting());

            // WhenAll returns results in argument order, not completion order, so the setting list
            // order stays fixed.
            return await Task.WhenAll(tStatus, tSensitivity, tSensitivityRange, tAutoDisable, tSnooze, tSnoozeTime,
                tPenStatus, tPenDelay, tTouchSetting, tPSensorStatus);
        }

        public static readonly RequestDispatcher.CommandHandler GetCommand = GetHandler;
    }
}
