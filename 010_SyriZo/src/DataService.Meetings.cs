/*
 * Keeps local meeting tables in step with an external meeting API, for meetings keyed by a
 * conversation id plus a mailbox email id. Incoming member lists are compared with stored
 * MeetingMembers rows to find additions and removals. User ids are then filled from
 * AllUsersDetails; when a match is missing, GetAllUserDetails is called and the lookup is
 * repeated. The bool flags that several methods take and return record whether that call has
 * already run, so a caller can pass the returned flag into the next call instead of repeating it.
 * Create, update and cancel calls go through ApiReference, and on success the classification row
 * is marked SyncWithAPI and stored member rows take the ids the API returned.
 */
using SyriZo.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace SyriZo
{
    public partial class DataService : IDataService
    {
        /// <summary>
        /// Compares an incoming member list with the stored rows for one conversation and mailbox,
        /// queues new rows, flags dropped ones and then saves. The ref parameter hands back the
        /// members that were not stored before, which UpdateUserDtlsInDb can later enrich; on a
        /// first-time save that list is left as passed in. Example: stored a,b with incoming b,c
        /// adds c, gives a MeetingMemberId -1 and leaves b untouched. It returns true whenever
        /// SaveChanges succeeds, even when nothing changed.
        /// </summary>
        public bool AddInMeetingMembers(TORRIDORClassificationContext conn, string conversationId, string emailId, List<MeetingMembers> meetingMembersList,
            ref List<MeetingMembers> newlyAddedMembersInMeetingList)
        {
            try
            {
                // A null or empty incoming list skips every comparison, so no stored member is
                // added or flagged; SaveChanges still runs.
                if (meetingMembersList != null && meetingMembersList.Count > 0)
                {
                    var meetingMembersListOld = conn.MeetingMembers.Where(x => x.ConversationId == conversationId
                                                                          && x.EmailId == emailId).ToList();

                    if (meetingMembersListOld != null && meetingMembersListOld.Count > 0)
                    {
                        // Matching uses MemberEmailId only, as an exact in-memory string
                        // comparison, so the same address with different casing counts as a new
                        // member.
                        newlyAddedMembersInMeetingList = meetingMembersList.Where(x => !meetingMembersListOld.Any(y => y.MemberEmailId == x.MemberEmailId)
                                                                               ).ToList();

                        if (newlyAddedMembersInMeetingList != null && newlyAddedMembersInMeetingList.Count > 0)
                        {
                            foreach (var member in newlyAddedMembersInMeetingList)
                            {
                                // Rows are only queued here and reach the database at the
                                // SaveChanges below. MeetingMemberId starts at 0 and is
                                // overwritten with the API's id by CreateOutlookMeeting or
                                // UpdateOutlookMeeting after a successful call.
                                conn.MeetingMembers.Add(new MeetingMembers()
                                {
                                    ConversationId = conversationId,
                                    EmailId = emailId,
                                    MemberEmailId = member.MemberEmailId,
                                    MeetingMemberId = 0
                                });
                            }
                        }

                        // Stored members missing from the incoming list are treated as removed,
                        // but they are not deleted here.
                        var removedMembersFromMeetingList = meetingMembersListOld.Where(x => !meetingMembersList.Any(y => y.MemberEmailId == x.MemberEmailId)
                                                                                  ).ToList();

                        if (removedMembersFromMeetingList != null && removedMembersFromMeetingList.Count > 0)
                        {
                            foreach (var removedMeetingMember in removedMembersFromMeetingList)
                            {
                                // Fetches the tracked entity by conversation, mailbox and member
                                // email; only the first match is changed, so when duplicates exist
                                // just one of them is flagged.
                                var memberDetails = conn.MeetingMembers.Where(x => x.ConversationId == conversationId && x.EmailId == emailId
                                                                              && x.MemberEmailId == removedMeetingMember.MemberEmailId).FirstOrDefault();

                                if (memberDetails != null)
                                {
                                    // MeetingMemberId -1 is the marker left on removed members.
                                    // Rows are physically deleted by RemoveRange in
                                    // UpdateOutlookMeeting, after the API call returns.
                                    memberDetails.MeetingMemberId = -1;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no stored rows this is a first save, so every incoming member is
                        // added, duplicates included, and the ref list is not changed.
                        foreach (var member in meetingMembersList)
                        {
                            conn.MeetingMembers.Add(new MeetingMembers()
                            {
                                ConversationId = conversationId,
                                EmailId = emailId,
                                MemberEmailId = member.MemberEmailId
                            });
                        }
                    }
                }

                conn.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fills UserId on stored member rows and returns the stored list, the possibly enriched
        /// new-member list and whether GetAllUserDetails ran. For a newly created meeting every
        /// stored member is resolved. Otherwise only the entries in newlyAddedMembersInMeetingList
        /// are resolved, and they also take SrNo and ConversationId from their stored row, so the
        /// caller gets values that match the database.
        /// </summary>
        public async Task<Tuple<List<MeetingMembers>, List<MeetingMembers>, bool>> UpdateUserDtlsInDb(TORRIDORClassificationContext conn,
            string conversationId, string emailId, bool isMeetingCreated, List<MeetingMembers> newlyAddedMembersInMeetingList)
        {

            List<MeetingMembers> meetingMembersList = new List<MeetingMembers>();
            bool isFetchedUserDtls = false;
            try
            {
                // Loads the stored rows as tracked entities, so the UserId changes made below are
                // written by the SaveChanges at the end.
                meetingMembersList = conn.MeetingMembers.Where(x => x.ConversationId == conversationId && x.EmailId == emailId).ToList();
                                                               

                if (isMeetingCreated)
                {
                    foreach (var meetingMember in meetingMembersList)
                    {
                        var memberDtls = conn.AllUsersDetails.FirstOrDefault(x => x.EmailId == meetingMember.MemberEmailId);

                        if (memberDtls != null)
                        {
                            meetingMember.UserId = memberDtls.UserId;
                        }
                        else
                        {
                            // GetAllUserDetails runs at most once per call. Once it has run, later
                            // members that are missing from AllUsersDetails are left unchanged
                            // instead of triggering another call.
                            if (isFetchedUserDtls == false)
                            {
                                await GetAllUserDetails();
                                isFetchedUserDtls = true;

                                var dtls = conn.AllUsersDetails.FirstOrDefault(x => x.EmailId == meetingMember.MemberEmailId);

                                if (dtls != null)
                                {
                                    meetingMember.UserId = dtls.UserId;
                                }
                            }
                            
                        }
                    }
                }
                else
                {
                    // A null or empty new-member list leaves nothing to resolve; the method still
                    // saves and returns.
                    if (newlyAddedMembersInMeetingList != null && newlyAddedMembersInMeetingList.Count > 0)
                    {
                        foreach (var meetingMember in newlyAddedMembersInMeetingList)
                        {
                            // Searches the list already loaded rather than the database; a new
                            // member with no stored row is left as it is.
                            var memberDetails = meetingMembersList.Where(x => x.MemberEmailId == meetingMember.MemberEmailId).FirstOrDefault();

                            if (memberDetails != null)
                            {
                                meetingMember.SrNo = memberDetails.SrNo;
                                meetingMember.ConversationId = memberDetails.ConversationId;

                                var userDetails = conn.AllUsersDetails.FirstOrDefault(x => x.EmailId == meetingMember.MemberEmailId);

                                if (userDetails != null)
                                {
                                    // Both copies are set: memberDetails is the tracked row saved
                                    // below, and meetingMember is the object returned to the
                                    // caller.
                                    memberDetails.UserId = userDetails.UserId;

                                    meetingMember.UserId = userDetails.UserId;
                                }
                                else
                                {
                                    // As in the created-meeting branch, only the first unresolved
                                    // member triggers GetAllUserDetails.
                                    if (isFetchedUserDtls == false)
                                    {
                                        await GetAllUserDetails();
                                        isFetchedUserDtls = true;

                                        var dtls = conn.AllUsersDetails.FirstOrDefault(x => x.EmailId == meetingMember.MemberEmailId);

                                        if (dtls != null)
                                        {
                                            memberDetails.UserId = dtls.UserId;
                                            meetingMember.UserId = dtls.UserId;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                conn.SaveChanges();

                // The third item tells the caller whether GetAllUserDetails ran, so it can be
                // passed on as the flag of later calls such as GetMembersOfMeeting.
                return new Tuple<List<MeetingMembers>, List<MeetingMembers>, bool>(meetingMembersList, newlyAddedMembersInMeetingList, isFetchedUserDtls);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "\nException : Outlook : DataService : UpdateUserDtlsInDb");
                throw ex;
            }
        }

        /// <summary>
        /// Looks up the user id for a sender email and returns it together with the updated fetch
        /// flag. Zero means unresolved. An empty email skips every lookup, and a missing user is
        /// looked up again after GetAllUserDetails only when the flag was false on entry. Example:
        /// a flag of true with the sender not found gives (0, true) and no refresh.
        /// </summary>
        public async Task<Tuple<int, bool>> GetUserIdFromMail(TORRIDORClassificationContext conn, string conversationId, string senderEmailId, bool isFetchedAllUserDtls = false)
        {
            int userId = 0;
            try
            {
                if (!string.IsNullOrEmpty(senderEmailId))
                {
                    {
                        var userDetails = conn.AllUsersDetails.FirstOrDefault(x => x.EmailId == senderEmailId);

                        if (userDetails != null)
                        {
                            userId = userDetails.UserId;
                        }
                        else if (isFetchedAllUserDtls == false)
                        {
                            await GetAllUserDetails();
                            isFetchedAllUserDtls = true;

                            var updatedUserDetails = conn.AllUsersDetails.FirstOrDefault(x => x.EmailId == senderEmailId);

                            if (updatedUserDetails != null)
                            {
                                userId = updatedUserDetails.UserId;
                            }
                        }

                        // An unresolved sender marks the matching classification row SkipSyncing,
                        // which keeps it out of GetAllUnSyncedMeetings; when no row matches,
                        // nothing is changed. This is the only path where this method calls
                        // SaveChanges.
                        if (userId == 0)
                        {
                            var meetingDtls = conn.MeetingClassification.FirstOrDefault(x => x.ConversationId == conversationId
                                                                                        && x.EmailId == senderEmailId);
                            if (meetingDtls != null)
                            {
                                meetingDtls.SkipSyncing = true;
                                conn.SaveChanges();
                            }
                        }
                    }
                }

                return new Tuple<int, bool>(userId, isFetchedAllUserDtls);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "\nException : Outlook : DataService : GetUserIdFromMail");
                throw ex;
            }
        }

        /// <summary>
        /// Sends the meeting to the API, then copies the returned MeetingId onto the stored
        /// classification and the returned member ids onto the stored member rows. Stored rows are
        /// found with uniqueAppointmentId as their ConversationId, while calenderEventId goes only
        /// to the API. The MeetingId is returned as the API sent it, and the database is saved only
        /// when it is non-empty.
        /// </summary>
        public async Task<string> CreateOutlookMeeting(TORRIDORClassificationContext conn, int creatorUserId, string subject, int terminalNodeId, string location, DateTime startTime,
                DateTime endTime, List<MeetingMembers> meetingMembersList, string uniqueAppointmentId, string emailId, string calenderEventId)
        {
            try
            {
                MeetingClassificationTable result = JsonConvert.DeserializeObject<MeetingClassificationTable>
                    (await ApiReference.CreateOutlookMeeting(creatorUserId, subject, terminalNodeId, location, startTime, endTime,
                    meetingMembersList, calenderEventId));

                if (!string.IsNullOrEmpty(result.MeetingId))
                {
                    {
                        MeetingClassificationTable meetingClassification = conn.MeetingClassification.FirstOrDefault(x => x.ConversationId == uniqueAppointmentId
                                                                                                                       && x.EmailId == emailId);

                        if (meetingClassification != null)
                        {
                            meetingClassification.MeetingId = result.MeetingId;
                            // SyncWithAPI true keeps this row out of GetAllUnSyncedMeetings.
                            meetingClassification.SyncWithAPI = true;
                        }

                        List<MeetingMembers> meetingMembersListDb = conn.MeetingMembers.Where(x => x.ConversationId == uniqueAppointmentId
                                                                                        && x.EmailId == emailId).ToList();

                        if (meetingMembersListDb != null && meetingMembersListDb.Count > 0)
                        {
                            foreach (var meetingMember in meetingMembersListDb)
                            {
                                // Stored members are matched to the API response by MemberEmailId.
                                // A stored member absent from the response keeps its current
                                // MeetingMemberId and MeetingId, such as the 0 or -1 set by
                                // AddInMeetingMembers.
                                var memberDetails = result.meetingMembersList.Where(x => x.MemberEmailId == meetingMember.MemberEmailId).FirstOrDefault();

                                if (memberDetails != null)
                                {
                                    meetingMember.MeetingMemberId = memberDetails.MeetingMemberId;
                                    meetingMember.MeetingId = memberDetails.MeetingId;
                                }
                            }
                        }

                        conn.SaveChanges();
                    }
                }

                return result.MeetingId;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Pushes changes for an already created meeting to the API; once a response arrives, it
        /// records new member ids and deletes removed members. Nothing is sent when no
        /// classification row exists or its MeetingId is empty, and the empty string is then
        /// returned. Otherwise the raw API response string is returned.
        /// </summary>
        public async Task<string> UpdateOutlookMeeting(TORRIDORClassificationContext conn, int creatorUserId, string subject, int terminalNodeId, string location, DateTime startTime,
                DateTime endTime, List<MeetingMembers> meetingMembersList, List<MeetingMembers> newlyAddedMembersInMeetingList,
                List<MeetingMembers> removedMembersFromMeetingList, string uniqueAppointmentId, string emailId, string note)
        {

            string result = string.Empty;

            try
            {
                {
                    MeetingClassificationTable classification = conn.MeetingClassification.FirstOrDefault(x => x.ConversationId == uniqueAppointmentId
                                                                                                          && x.EmailId == emailId);
                    if (classification != null && !string.IsNullOrEmpty(Convert.ToString(classification.MeetingId)))
                    {
                        // A subject starting with "Canceled:" is replaced by the subject stored on
                        // the classification, so that prefixed text is not sent as the meeting's
                        // subject.
                        if (subject.StartsWith("Canceled:"))
                        {
                            subject = classification.Subject;
                        }

                        if (newlyAddedMembersInMeetingList != null && newlyAddedMembersInMeetingList.Count > 0)
                        {
                            foreach (var member in newlyAddedMembersInMeetingList)
                            {
                                // New members get the existing MeetingId before the call, so the
                                // API receives them tied to this meeting.
                                member.MeetingId = classification.MeetingId;
                            }
                        }

                        // The version of the running assembly is sent along with the update.
                        string adapterVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                        result = await ApiReference.UpdateOutlookMeeting(creatorUserId, subject, terminalNodeId, location, startTime, endTime,
                            meetingMembersList, newlyAddedMembersInMeetingList, removedMembersFromMeetingList,
                            classification.MeetingId, note, adapterVersion);

                        MeetingClassificationTable resultDtls = JsonConvert.DeserializeObject<MeetingClassificationTable>(result);

                        if (result != null)
                        {
                            classification.SyncWithAPI = true;

                            if (resultDtls?.meetingMembersList != null)
                            {
                                if (newlyAddedMembersInMeetingList != null && newlyAddedMembersInMeetingList.Count > 0)
                                {
                                    {
                                        // Reloads the stored member rows. Each new member is
                                        // paired by MemberEmailId with its stored row and with its
                                        // entry in the API response, and the stored row takes the
                                        // returned MeetingMemberId and the classification's
                                        // MeetingId.
                                        List<MeetingMembers> lstMeetingMembers = conn.MeetingMembers.Where(x => x.ConversationId == uniqueAppointmentId
                                                                                            && x.EmailId == emailId).ToList();

                                        if (lstMeetingMembers != null && lstMeetingMembers.Count > 0)
                                        {
                                            foreach (var meetingMember in newlyAddedMembersInMeetingList)
                                            {
                                                var memberDetails = resultDtls.meetingMembersList.Where(x => x.MemberEmailId == meetingMember.MemberEmailId).FirstOrDefault();

                                                var memberDtls = lstMeetingMembers.Where(x => x.MemberEmailId == meetingMember.MemberEmailId).FirstOrDefault();

                                                memberDtls.MeetingMemberId = memberDetails.MeetingMemberId;
                                                memberDtls.MeetingId = classification.MeetingId;
                                            }
                                        }
                                    }
                                }
                            }

                            if (removedMembersFromMeetingList != null && removedMembersFromMeetingList.Count > 0)
                            {
                                foreach (var removedMeetingMember in removedMembersFromMeetingList)
                                {
                                    // Every stored row for the removed email is deleted, not only
                                    // the first, so duplicates are removed too; the deletes commit
                                    // at the SaveChanges below.
                                    var memberDetails = conn.MeetingMembers.Where(x => x.ConversationId == uniqueAppointmentId && x.EmailId == emailId &&
                                                                    x.MemberEmailId == removedMeetingMember.MemberEmailId);

                                    if (memberDetails != null)
                                    {
                                        conn.MeetingMembers.RemoveRange(memberDetails);                                        
                                    }
                                }
                            }

                            conn.SaveChanges();
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Opens and disposes its own context and returns the classification rows where neither
        /// SyncWithAPI nor SkipSyncing is true. Rows are marked synced by the create, update and
        /// cancel methods, and by UpdateCancelMeetingInDb for meetings without a MeetingId. Rows
        /// are marked skipped by GetUserIdFromMail.
        /// </summary>
        public List<MeetingClassificationTable> GetAllUnSyncedMeetings()
        {
            List<MeetingClassificationTable> lstMeeting = new List<MeetingClassificationTable>();

            try
            {
                using (TORRIDORClassificationContext conn = new Helper.DataServiceHelper().GetDBConnection())
                {
                    lstMeeting = conn.MeetingClassification.Where(x => x.SyncWithAPI != true && x.SkipSyncing != true).ToList();
                }

                return lstMeeting;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "\nException : DataService : GetAllUnSyncedMeetings");
                throw ex;
            }
        }

        /// <summary>
        /// Returns the stored members of a meeting with missing UserIds filled from
        /// AllUsersDetails, plus the fetch flag. A member counts as missing when its UserId is zero
        /// or below. GetAllUserDetails runs before the fill only if some member is missing and the
        /// flag was false on entry; with a true flag, the fill uses the current AllUsersDetails
        /// rows. Changes are saved only when some member was missing.
        /// </summary>
        public async Task<Tuple<List<MeetingMembers>, bool>> GetMembersOfMeeting(TORRIDORClassificationContext conn, string conversationId, string emailId, bool isFetchedUserDtls)
        {
            List<MeetingMembers> meetingMembersList = new List<MeetingMembers>();

            try
            {
                {
                    meetingMembersList = conn.MeetingMembers.Where(x => x.ConversationId == conversationId
                                                                   && x.EmailId == emailId).ToList();

                    if (meetingMembersList != null && meetingMembersList.Count > 0)
                    {
                        int memberWithoutUserId = meetingMembersList.Where(x => x.UserId <= 0 || string.IsNullOrEmpty(Convert.ToString(x.UserId))).Count();

                        if (memberWithoutUserId > 0)
                        {
                            if (isFetchedUserDtls == false)
                            {
                                await GetAllUserDetails();
                                isFetchedUserDtls = true;
                            }

                            foreach (var meetingMember in meetingMembersList)
                            {
                                if (meetingMember.UserId <= 0 || string.IsNullOrEmpty(Convert.ToString(meetingMember.UserId)))
                                {
                                    var userDetails = conn.AllUsersDetails.FirstOrDefault(x => x.EmailId == meetingMember.MemberEmailId);

                                    if (userDetails != null)
                                    {
                                        meetingMember.UserId = userDetails.UserId;
                                    }
                                }
                            }

                            conn.SaveChanges();
                        }
                    }
                }

                return new Tuple<List<MeetingMembers>, bool>(meetingMembersList, isFetchedUserDtls);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "\nException : DataService : GetMembersOfMeeting");
                throw ex;
            }
        }

        /// <summary>
        /// Marks the classification row for a conversation and mailbox as canceled and returns its
        /// MeetingId. Only a row that is not already canceled is matched, so a second call finds
        /// nothing, changes nothing and returns null.
        /// </summary>
        public string UpdateCancelMeetingInDb(TORRIDORClassificationContext conn, string conversationId, string emailId)
        {
            try
            {
                {
                    MeetingClassificationTable classification = conn.MeetingClassification.FirstOrDefault(x => x.ConversationId == conversationId
                                                                                        && x.EmailId == emailId && !x.IsCanceled);

                    if (classification != null)
                    {
                        if (string.IsNullOrEmpty(classification.MeetingId))
                        {
                            //meeting is not synced with API yet so we will not sync this meeting with API.
                            classification.SyncWithAPI = true;
                        }
                        else
                        {
                            //if we have MeetingId, we will sync with API to update meeting Status to Canceled.
                            classification.SyncWithAPI = false;
                        }
                        classification.IsCanceled = true;
                        conn.SaveChanges();

                        // The returned MeetingId can be null or empty for a meeting that was never
                        // sent to the API.
                        return classification.MeetingId;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "\nException : DataService : UpdateCancelMeetingInDb");
                throw ex;
            }
        }

        /// <summary>
        /// Asks the API to cancel the meeting. On success it marks the classification row with that
        /// MeetingId as synced, clearing the pending state that UpdateCancelMeetingInDb set. A
        /// false result changes nothing, so the row stays in GetAllUnSyncedMeetings.
        /// </summary>
        public async Task<bool> CancelOutlookMeeting(TORRIDORClassificationContext conn, CancelMeeting cancelMeeting)
        {
            try
            {
                bool result = await ApiReference.CancelOutlookMeeting(cancelMeeting);

                if (result == true)
                {
                    {
                        string meetingId = Convert.ToString(cancelMeeting.meetingId);

                        // The row is matched by MeetingId alone, converted to a string to compare
                        // with the stored value; only the first matching row is updated.
                        var classification = conn.MeetingClassification.FirstOrDefault(x => x.MeetingId == meetingId);

                        if (classification != null)
                        {
                            classification.SyncWithAPI = true;
                            conn.SaveChanges();
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "\nException : DataService : CancelOutlookMeeting");
                throw ex;
            }
        }

        /// <summary>
        /// Returns the stored MeetingId for a conversation and mailbox, using its own context.
        /// Unlike the other methods, it logs and swallows exceptions, so null means no row, a null
        /// MeetingId or a failure.
        /// </summary>
        public string GetMeeting(string conversationId, string emailId)
        {
            try
            {
                using (TORRIDORClassificationContext conn = new Helper.DataServiceHelper().GetDBConnection())
                {
                    MeetingClassificationTable classification = conn.MeetingClassification.FirstOrDefault(x => x.ConversationId == conversationId
                                                                                        && x.EmailId == emailId);
                    if (classification != null)
                    {
                        return classification.MeetingId;
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "\nException : DataService : GetMeeting");
            }

            return null;
        }
    }
}
