using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using SyriZo.Helper;
using SyriZo.Models;

namespace SyriZo
{
    public class TORRIDORAuthenticateRequest
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
        [JsonProperty(PropertyName = "userId")]
        public int UserId { get; set; }
        [JsonProperty(PropertyName = "ssoToken")]
        public string SSOToken { get; set; }
        [JsonProperty(PropertyName = "macAddress")]
        public string Mac_Address { get; set; }
        [JsonProperty(PropertyName = "deviceName")]
        public string Device_Name { get; set; }
        [JsonProperty(PropertyName = "source")]
        public string Source { get; set; }
        [JsonProperty(PropertyName = "os")]
        public string OperatingSystem { get; set; }
        [JsonProperty(PropertyName = "osArchitecture")]
        public string OSArchitecture { get; set; }
        [JsonProperty(PropertyName = "machineUserName")]
        public string MachineUserName { get; set; }
    }

    public class LoginResponse
    {
        public string id { get; set; }
        public int userId { get; set; }
        [JsonProperty(PropertyName = "user")]
        public UserDetails UserDetails { get; set; }
    }

    public class GroupPrefix
    {
        [JsonProperty(PropertyName = "prefixName")]
        public string PrefixName { get; set; }
    }

    public class TORRIDORGroup
    {
        [JsonProperty(PropertyName = "groupId")]
        public int GroupId { get; set; }
        [JsonProperty(PropertyName = "groupName")]
        public string GroupName { get; set; }
        [JsonProperty(PropertyName = "groupPrefix")]
        public GroupPrefix GroupPrefix { get; set; }
        [JsonProperty(PropertyName = "classificationId")]
        public int ClassificationId { get; set; }
        [JsonProperty(PropertyName = "createTs")]
        public DateTime? CreateTs { get; set; }
        [JsonProperty(PropertyName = "updateTs")]
        public DateTime? UpdateTs { get; set; }
    }

    public class TORRIDORClient
    {
        [JsonProperty(PropertyName = "clientId")]
        public int ClientId { get; set; }
        [JsonProperty(PropertyName = "clientName")]
        public string ClientName { get; set; }
        [JsonProperty(PropertyName = "groupId")]
        public int GroupId { get; set; }
        [JsonProperty(PropertyName = "classificationId")]
        public int ClassificationId { get; set; }
        [JsonProperty(PropertyName = "createTs")]
        public DateTime? CreateTs { get; set; }
        [JsonProperty(PropertyName = "updateTs")]
        public DateTime? UpdateTs { get; set; }
    }

    public class TORRIDORMatter
    {
        [JsonProperty(PropertyName = "matterId")]
        public int MatterId { get; set; }
        [JsonProperty(PropertyName = "matterName")]
        public string MatterName { get; set; }
        [JsonProperty(PropertyName = "clientId")]
        public int ClientId { get; set; }
        [JsonProperty(PropertyName = "classificationId")]
        public int ClassificationId { get; set; }
        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }
        [JsonProperty(PropertyName = "createTs")]
        public DateTime? CreateTs { get; set; }
        [JsonProperty(PropertyName = "updateTs")]
        public DateTime? UpdateTs { get; set; }
    }

    public class GroupsClientsMatters
    {
        [JsonProperty(PropertyName = "groups")]
        public List<TORRIDORGroup> Groups { get; set; }
        [JsonProperty(PropertyName = "clients")]
        public List<TORRIDORClient> Clients { get; set; }
        [JsonProperty(PropertyName = "matters")]
        public List<TORRIDORMatter> Matters { get; set; }
    }

    public class DeletedMatter
    {
        public int matterId { get; set; }
    }

    public class TORRIDORData
    {
        public GroupsClientsMatters groupsClientsMatters { get; set; }
        public List<DeletedMatter> deletedMatters { get; set; }
    }

    public class GCMTSResponse
    {
        public List<L1> groupData { get; set; }
        public List<L1> unassignedGroupData { get; set; }
        public List<L1> archivedGroupData { get; set; }
        public List<int> deletedGroupData { get; set; }
        public bool next { get; set; }
    }

    public class TimerLogItem
    {
        [JsonProperty(PropertyName = "logId")]
        public int LogId { get; set; }
        [JsonProperty(PropertyName = "appName")]
        public string AppName { get; set; }
        [JsonProperty(PropertyName = "appPath")]
        public string AppPath { get; set; }
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "activeDuration")]
        public long ActiveDuration { get; set; }
        [JsonProperty(PropertyName = "matterId")]
        public int? MatterId { get; set; }
        [JsonProperty(PropertyName = "taskId")]
        public int? TaskId { get; set; }
        [JsonProperty(PropertyName = "subTaskId")]
        public int? SubTaskId { get; set; }
        [JsonProperty(PropertyName = "timestamp")]
        public DateTime TimeStamp { get; set; }
        [JsonProperty(PropertyName = "timezoneOffset")]
        public int TimezoneOffset { get; set; }
    }

    public class TimeSheetBody
    {
        [JsonProperty(PropertyName = "sessions")]
        public List<TimerLogItem> Sessions { get; set; }
    }

    public class TimeSheetResponse
    {
        [JsonProperty(PropertyName = "success")]
        public bool Success { get; set; }
        [JsonProperty(PropertyName = "rejectedRecords")]
        public List<TimerLogItem> RejectedRecords { get; set; }
    }

    public class CancelMeeting
    {
        public string meetingId { get; set; }
        public string note { get; set; }
    }

    public class SSURLResponse
    {
        public string url { get; set; }
        public string key { get; set; }
    }

    public class LogsURLResponse
    {
        public string url { get; set; }
        public string key { get; set; }
    }

    public class SmtpSettings
    {
        public string host { get; set; }
        public string user { get; set; }
        public string pass { get; set; }
        public string from { get; set; }
    }

    /// <summary>GetConfiguration("SMTP_CONFIG") answer.</summary>
    public class KeyValue
    {
        public string Key { get; set; }
        public SmtpSettings Value { get; set; }
    }

    public class CaptureNetworkBandwidthSettings
    {
        public bool status { get; set; }
        public int Interval_in_minutes { get; set; }
    }

    /// <summary>GetConfiguration("CAPTURE_NETWORK_BANDWIDTH") answer.</summary>
    public class CaptureNetworkBandwidthValue
    {
        public string key { get; set; }
        public CaptureNetworkBandwidthSettings value { get; set; }
    }

    /// <summary>A timer log row with its deserialized item.</summary>
    public class UpdateUnClassified
    {
        public int Id { get; set; }
        public TimerLogItem logItem { get; set; }

        public UpdateUnClassified(TimerLog log)
        {
            Id = log.Id;
            logItem = JsonConvert.DeserializeObject<TimerLogItem>(log.Item);
        }
    }

    /// <summary>
    /// The classification that documents keep in their custom XML part.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("XMLValue")]
    public class XMLValue
    {
        public int? TerminalNodeId { get; set; }
        public int? TaskId { get; set; }
        public int? SubTaskId { get; set; }
        public string GCMID { get; set; }

        public XMLValue() { }

        public XMLValue(int terminalNodeId, int? taskId = null, int? subTaskId = null)
        {
            TerminalNodeId = terminalNodeId;
            TaskId = taskId;
            SubTaskId = subTaskId;
        }

        public override bool Equals(object obj)
        {
            return obj is XMLValue other && other.TerminalNodeId == TerminalNodeId && other.TaskId == TaskId && other.SubTaskId == SubTaskId;
        }

        public override int GetHashCode()
        {
            return (TerminalNodeId ?? 0) ^ ((TaskId ?? 0) << 8) ^ ((SubTaskId ?? 0) << 16);
        }
    }

    /// <summary>
    /// Where the signed-in user's server is, kept in a file beside the database.
    /// </summary>
    public class UserSettings
    {
        public string ServerUri { get; set; }
        public string Origin { get; set; }
        public string UserEmail { get; set; }

        public UserSettings()
        {
            if (File.Exists(Constants.UserSettingsFilePath))
            {
                JsonConvert.PopulateObject(File.ReadAllText(Constants.UserSettingsFilePath), this);
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Constants.TORRIDORDataDirectory);
            File.WriteAllText(Constants.UserSettingsFilePath, JsonConvert.SerializeObject(this));
        }
    }

    public static class IncognitoClass
    {
        public static bool IsIncognitoModeOn { get; set; }
        public static DateTime? IncognitoTurnedOnAt { get; set; }
    }

    public static class EditorTypeClass
    {
        public static bool UseTaskSubtaskEditor { get { return DataServiceHelper.GetDataService().GetEditorType(); } }
    }
}
