-- The schema of the SyriZo.Models entities on SQLite (TORRIDORClassificationContext), applied to every database that lacks a table or index.
CREATE TABLE IF NOT EXISTS [AllUsersDetails] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [SrNo] INTEGER NOT NULL,
    [UserId] INTEGER NOT NULL,
    [RoleId] INTEGER NOT NULL,
    [FirstName] TEXT,
    [LastName] TEXT,
    [EmailId] TEXT,
    [UserName] TEXT,
    [ContactNumber] TEXT,
    [Active] BOOLEAN NOT NULL,
    [ReportsToId] INTEGER
);
CREATE TABLE IF NOT EXISTS [AttachmentEmails] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [EntryId] TEXT,
    [ConversationId] TEXT,
    [From] TEXT,
    [TO] TEXT,
    [CC] TEXT,
    [BCC] TEXT,
    [Subject] TEXT,
    [MatterId] INTEGER NOT NULL,
    [UserId] INTEGER NOT NULL,
    [TimeStamp] DATETIME,
    [Label] TEXT,
    [ResponseId] INTEGER
);
CREATE TABLE IF NOT EXISTS [Attachments] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AttachmentEmailId] INTEGER NOT NULL,
    [FileName] TEXT,
    [FilePath] TEXT
);
CREATE TABLE IF NOT EXISTS [AutoClassifyGCMs] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [MatterId] INTEGER NOT NULL,
    [TaskId] INTEGER,
    [SubTaskId] INTEGER
);
CREATE TABLE IF NOT EXISTS [ChildPermissions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [PermissionId] INTEGER NOT NULL,
    [Name] TEXT,
    [Value] TEXT
);
CREATE TABLE IF NOT EXISTS [EmailClassificationTables] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ConversationId] TEXT,
    [Subject] TEXT,
    [EmailId] TEXT,
    [TimeStamp] DATETIME,
    [Classification] TEXT,
    [TerminalNodeId] INTEGER NOT NULL,
    [UpdatedOn] DATETIME,
    [OutlookItemType] INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS [ErroneousTimerLogs] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Item] TEXT
);
CREATE TABLE IF NOT EXISTS [IgnoreIdleApplicationWebsites] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ApplicationWebsiteId] INTEGER,
    [ApplicationWebsiteName] TEXT,
    [ApplicationWebsiteType] INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS [IncognitoLogs] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IncognitoOnTs] DATETIME,
    [IncognitoOffTs] DATETIME
);
CREATE TABLE IF NOT EXISTS [L1] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [GroupId] INTEGER NOT NULL,
    [GroupName] TEXT,
    [PrefixName] TEXT
);
CREATE TABLE IF NOT EXISTS [L2] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClientId] INTEGER NOT NULL,
    [ClientName] TEXT,
    [L1_Id] INTEGER
);
CREATE TABLE IF NOT EXISTS [L3] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [MatterId] INTEGER NOT NULL,
    [MatterName] TEXT,
    [L2_Id] INTEGER
);
CREATE TABLE IF NOT EXISTS [L3Path] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [MatterId] INTEGER NOT NULL,
    [MatterPath] TEXT
);
CREATE TABLE IF NOT EXISTS [MatterSubTasks] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [MatterSubTaskId] INTEGER NOT NULL,
    [MatterSubTaskName] TEXT,
    [MatterTask_Id] INTEGER
);
CREATE TABLE IF NOT EXISTS [MatterTasks] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [MatterTaskId] INTEGER NOT NULL,
    [MatterTaskName] TEXT,
    [L3_Id] INTEGER
);
CREATE TABLE IF NOT EXISTS [MeetingClassificationTables] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [SrNo] INTEGER NOT NULL,
    [ConversationId] TEXT,
    [MeetingEntryId] TEXT,
    [EmailId] TEXT,
    [ClassificationId] TEXT,
    [TerminalNodeId] INTEGER NOT NULL,
    [Subject] TEXT,
    [Location] TEXT,
    [StartTime] DATETIME,
    [EndTime] DATETIME,
    [MeetingId] TEXT,
    [LastModificationTime] DATETIME,
    [SyncWithAPI] BOOLEAN NOT NULL,
    [CalendarEventId] TEXT,
    [IsCanceled] BOOLEAN NOT NULL,
    [SkipSyncing] BOOLEAN NOT NULL
);
CREATE TABLE IF NOT EXISTS [MeetingMembers] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [SrNo] INTEGER NOT NULL,
    [MeetingMemberId] INTEGER,
    [ConversationId] TEXT,
    [EmailId] TEXT,
    [MemberEmailId] TEXT,
    [UserId] INTEGER,
    [MeetingId] TEXT
);
CREATE TABLE IF NOT EXISTS [NetworkBandwidthParameters] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [UserId] INTEGER NOT NULL,
    [SessionDate] TEXT,
    [DownloadSpeed] REAL NOT NULL,
    [UploadSpeed] REAL NOT NULL,
    [Latency] REAL NOT NULL,
    [Jitter] REAL NOT NULL,
    [FinalStatus] INTEGER,
    [StatusDescription] INTEGER,
    [City] TEXT,
    [State] TEXT,
    [Country] TEXT,
    [ISP] TEXT,
    [IPAddress] TEXT,
    [Offset] INTEGER,
    [MigrationProperty] TEXT
);
CREATE TABLE IF NOT EXISTS [PathNodes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [LevelIndex] INTEGER NOT NULL,
    [ParentId] INTEGER NOT NULL,
    [LevelText] TEXT,
    [ServerId] INTEGER,
    [IsTerminal] BOOLEAN NOT NULL
);
CREATE TABLE IF NOT EXISTS [PluginIntegrations] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AppId] INTEGER NOT NULL,
    [AppName] TEXT,
    [PluginStatus] BOOLEAN NOT NULL
);
CREATE TABLE IF NOT EXISTS [RaisedTickets] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [TicketRaisedAt] DATETIME,
    [TicketStatus] INTEGER NOT NULL,
    [TicketRaisedBy] INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS [RecentLogItems] (
    [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AppName] TEXT,
    [AppPath] TEXT,
    [ActiveDuration] INTEGER NOT NULL,
    [Classification] TEXT,
    [MatterId] INTEGER,
    [TaskId] INTEGER,
    [SubTaskId] INTEGER,
    [Title] TEXT,
    [TimeStamp] DATETIME
);
CREATE TABLE IF NOT EXISTS [RecentTerminalNodes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [MatterId] INTEGER NOT NULL,
    [LastAccessed] INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS [ScreenshotConfigs] (
    [ScreenshotConfigId] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ScheduleDay] INTEGER NOT NULL,
    [ScheduleFromTicks] INTEGER NOT NULL,
    [ScheduleToTicks] INTEGER NOT NULL,
    [Interval] INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS [ScreenshotLogs] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [SSLocalPath] TEXT,
    [SSByteArr] BLOB,
    [SSS3Path] TEXT,
    [UploadStatus] BOOLEAN NOT NULL,
    [TimeStamp] DATETIME
);
CREATE TABLE IF NOT EXISTS [TerminalNodes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [NLevelId] INTEGER NOT NULL,
    [LevelIndex] INTEGER NOT NULL,
    [ServerId] INTEGER NOT NULL,
    [TerminalFullPath] TEXT
);
CREATE TABLE IF NOT EXISTS [Terminologies] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [KeyName] TEXT,
    [KeyValue] TEXT
);
CREATE TABLE IF NOT EXISTS [TimerLogs] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Item] TEXT
);
CREATE TABLE IF NOT EXISTS [TogglePlugins] (
    [PluginName] INTEGER NOT NULL PRIMARY KEY,
    [Id] INTEGER NOT NULL DEFAULT 0,
    [PluginStatus] INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS [TORRIDORTables] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Data] TEXT,
    [UpdatedOn] DATETIME
);
CREATE TABLE IF NOT EXISTS [UnClassifiedEmailsTables] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [EntryId] TEXT,
    [ConversationId] TEXT,
    [EmailId] TEXT,
    [TimeStamp] DATETIME,
    [FolderId] INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS [UserAccessPermissions] (
    [UserAccessPermissionsId] INTEGER NOT NULL PRIMARY KEY,
    [CanCreateGroup] INTEGER,
    [CanCreateClient] INTEGER,
    [CanCreateMatter] INTEGER,
    [AllowMultipleBasePaths] INTEGER,
    [AllowIncognito] INTEGER,
    [AllowLogout] INTEGER
);
CREATE TABLE IF NOT EXISTS [UserDetails] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [UserId] INTEGER NOT NULL,
    [RoleId] INTEGER NOT NULL,
    [UserEmail] TEXT,
    [Password] TEXT,
    [ContactNumber] TEXT,
    [Token] TEXT,
    [IntegrateDropbox] BOOLEAN NOT NULL,
    [DropBoxPath] TEXT,
    [SecondaryPath] TEXT,
    [IsPrimaryPathDefault] BOOLEAN NOT NULL,
    [MappedDrive] TEXT,
    [Origin] TEXT,
    [ServerUri] TEXT,
    [LastSync] DATETIME,
    [maxTimestampSynced] DATETIME,
    [ReportsToId] INTEGER,
    [ReportsToEmailId] TEXT,
    [IdleTime] INTEGER NOT NULL,
    [FloatingBubble] INTEGER NOT NULL,
    [LastGCMTSSync] INTEGER NOT NULL,
    [LiteVersion] INTEGER NOT NULL,
    [TimezoneOffset] INTEGER NOT NULL,
    [CaptureNetworkBandwidthStatus] INTEGER NOT NULL,
    [CaptureNetworkBandwidthInterval] INTEGER NOT NULL,
    [StealthVersion] INTEGER NOT NULL,
    [IdleWorkCategorizationPermission] INTEGER
);
CREATE TABLE IF NOT EXISTS [UserPermissions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [PermissionId] INTEGER NOT NULL,
    [UserDetailsId] INTEGER NOT NULL,
    [UserId] INTEGER NOT NULL,
    [Permission] TEXT,
    [PermissionType] TEXT,
    [Status] BOOLEAN NOT NULL
);
CREATE UNIQUE INDEX IF NOT EXISTS [IX_EntryId] ON [AttachmentEmails] ([EntryId]);
CREATE UNIQUE INDEX IF NOT EXISTS [IX_GroupId] ON [L1] ([GroupId]);
CREATE UNIQUE INDEX IF NOT EXISTS [IX_ClientId] ON [L2] ([ClientId]);
CREATE UNIQUE INDEX IF NOT EXISTS [IX_MatterId] ON [L3] ([MatterId]);
CREATE UNIQUE INDEX IF NOT EXISTS [IX_MatterPath] ON [L3Path] ([MatterPath]);
CREATE UNIQUE INDEX IF NOT EXISTS [IX_NLevelId] ON [TerminalNodes] ([NLevelId]);
CREATE UNIQUE INDEX IF NOT EXISTS [IX_ServerId] ON [TerminalNodes] ([ServerId]);
CREATE UNIQUE INDEX IF NOT EXISTS [IX_TerminalFullPath] ON [TerminalNodes] ([TerminalFullPath]);
CREATE UNIQUE INDEX IF NOT EXISTS [IX_PermissionId] ON [UserPermissions] ([PermissionId]);
