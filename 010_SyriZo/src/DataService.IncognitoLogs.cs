/*
 * Records incognito periods as rows in a database log and mirrors the current state into the
 * static IncognitoClass flags. UpdateIncognitoLogs either inserts a new open row or closes the
 * newest one, and GetIncognitoLogs reads the newest row back to restore the flags. Each method
 * opens and disposes its own connection, and logs and swallows any exception, returning null or
 * false instead. GetEditorType reads a single stored permission value.
 */
using SyriZo.Models;
using Serilog;
using System;
using SyriZo.Helper;
using System.Linq;

namespace SyriZo
{
    
    public partial class DataService : IDataService
    {
        /// <summary>
        /// If both timestamps are given, only the on-timestamp is used; if neither is given,
        /// nothing is changed and null is returned.
        /// </summary>
        public IncognitoLogs UpdateIncognitoLogs(DateTime? incognitoOnTs = null, DateTime? incognitoOffTs = null)
        {
            try
            {
                IncognitoLogs incognitoLog = null;
                using (var db = new DataServiceHelper().GetDBConnection())
                {
                    if (incognitoOnTs.HasValue)
                    {
                        incognitoLog = db.IncognitoLogs.Add(new IncognitoLogs()
                        {
                            IncognitoOnTs = incognitoOnTs,
                            IncognitoOffTs = null
                        });
                        IncognitoClass.IsIncognitoModeOn = true;
                    }
                    else if (incognitoOffTs.HasValue)
                    {
                        // The row with the highest Id is taken as the open period to close. On an
                        // empty table this is null, so the next line throws and the catch returns
                        // null.
                        incognitoLog = db.IncognitoLogs.OrderByDescending(x => x.Id).FirstOrDefault();
                        incognitoLog.IncognitoOffTs = incognitoOffTs;
                        IncognitoClass.IsIncognitoModeOn = false;
                    }
                    db.SaveChanges();
                    
                }
                
                return incognitoLog;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "UpdateIncognitoLogs");
                return null;
            }
        }

        public IncognitoLogs GetIncognitoLogs()
        {
            try
            {
                using (var db = new DataServiceHelper().GetDBConnection())
                {
                    if (db.IncognitoLogs.Any())
                    {
                        var incognitoLog = db.IncognitoLogs.OrderByDescending(x => x.Id).FirstOrDefault();
                        // A row without an off-timestamp means incognito mode is still on, so its
                        // start time is restored too.
                        if (!incognitoLog.IncognitoOffTs.HasValue)
                        {
                            IncognitoClass.IsIncognitoModeOn = true;
                            IncognitoClass.IncognitoTurnedOnAt = incognitoLog.IncognitoOnTs;
                        }
                        else
                        {
                            IncognitoClass.IsIncognitoModeOn = false;
                        }

                        return incognitoLog;
                    }
                    else
                    {
                        IncognitoClass.IsIncognitoModeOn = false;
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetIncognitoLogs");
                return null;
            }
        }
        
        public bool GetEditorType()
        {
            try
            {
                using (var db = new DataServiceHelper().GetDBConnection())
                {
                    // First throws when no permission has this name, which the catch turns into
                    // false. Only a stored value of "1" yields true.
                    var taskSubtaskPermission = db.ChildPermissions.First(p => (p.Name == "allowFetchTaskSubtask"));
                    return taskSubtaskPermission != null && taskSubtaskPermission.Value.Equals("1");
                } 
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetEditorType");
                return false;
            }
        }
        
    }
}
