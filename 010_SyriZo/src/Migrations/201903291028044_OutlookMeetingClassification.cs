/*
 * Entity Framework migration that creates three tables for user details, meeting classifications
 * and meeting members, and adds an integer item-type column to the existing email classification
 * table. Down undoes the same four changes. The other partial half supplies the migration Id and
 * the Target model snapshot read from resources; Source is null.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class OutlookMeetingClassification : DbMigration
    {
        /// <summary>
        /// Each new table gets an identity integer SrNo as its primary key, so the database assigns
        /// it on insert.
        /// </summary>
        public override void Up()
        {
            CreateTable(
                "dbo.AllUsersDetails",
                c => new
                    {
                        SrNo = c.Int(nullable: false, identity: true),
                        UserProfileId = c.Int(nullable: false),
                        ContactId = c.Int(nullable: false),
                        Image = c.String(maxLength: 4000),
                        UserName = c.String(maxLength: 4000),
                        ContactName = c.String(maxLength: 4000),
                        FirstName = c.String(maxLength: 4000),
                        Lastname = c.String(maxLength: 4000),
                        DefaultDiaryView = c.Boolean(nullable: false),
                        Email = c.Int(),
                    })
                .PrimaryKey(t => t.SrNo);
            
            CreateTable(
                "dbo.MeetingClassificationTables",
                c => new
                    {
                        SrNo = c.Int(nullable: false, identity: true),
                        MeetingSubject = c.String(maxLength: 4000),
                        MeetingType = c.String(maxLength: 4000),
                        MeetingCategory = c.String(maxLength: 4000),
                        MeetingCategoryType = c.String(maxLength: 4000),
                        ReminderEnable = c.String(maxLength: 4000),
                        ResponseRequested = c.String(maxLength: 4000),
                        MeetingStart = c.DateTime(nullable: false),
                        MeetingEnd = c.DateTime(nullable: false),
                        ClassificationType = c.String(maxLength: 4000),
                        MeetingRead = c.DateTime(),
                        IsEmailRead = c.Boolean(nullable: false),
                        MeetingOrganizer = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.SrNo);
            
            // No foreign key is declared here, and MeetingClassificationSrNo is a string column.
            // The database therefore enforces no link between a member row and the integer SrNo of
            // a meeting classification row.
            CreateTable(
                "dbo.MeetingMembers",
                c => new
                    {
                        SrNo = c.Int(nullable: false, identity: true),
                        Gcmid = c.Int(),
                        MeetingClassificationSrNo = c.String(maxLength: 4000),
                        MeetingMemberEmail = c.String(maxLength: 4000),
                        Type = c.Int(),
                        MeetingMemberName = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.SrNo);
            
            // The column is declared non-nullable, so rows already in the email classification
            // table must end up with a value for it.
            AddColumn("dbo.EmailClassificationTables", "OutlookItemType", c => c.Int(nullable: false));
        }
        
        /// <summary>
        /// Down removes the added column first, then drops the tables in the reverse of their
        /// creation order. No drop depends on another, because none of the tables declares a
        /// foreign key.
        /// </summary>
        public override void Down()
        {
            DropColumn("dbo.EmailClassificationTables", "OutlookItemType");
            DropTable("dbo.MeetingMembers");
            DropTable("dbo.MeetingClassificationTables");
            DropTable("dbo.AllUsersDetails");
        }
    }
}
