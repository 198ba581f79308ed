/*
 * Shows a modal dialog where the user picks a group, client and matter, plus a task and sub-task
 * when the matter has them, from a locally cached hierarchy, and hands the choice back as
 * ClassificationXMLOB with DialogResult OK. OnLoad loads the cached tree into dto on a worker
 * thread, fills every dropdown through UpdateClassificationDropdown, and then preselects the
 * incoming value starting from its matter id. When the user commits a choice, UpdateClassification
 * compares it with the id stored in that combo's Tag and, only if it differs, calls
 * UpdateClassificationDropdown to refill the lower levels and reselect the upper ones. Each
 * combo's Tag holds the id last applied to it, and the re-sync path replaces dto from the server
 * before refilling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Windows.Forms;
using Bugsnag;
using SyriZo.Models;
using Serilog;
using static SyriZo.Constants;

namespace SyriZo
{
    public partial class ClassificationEditorTS : ClassificationEditorBase
    {
        /// <summary>
        /// Cached hierarchy: each L1 holds L2s, and each L2 holds L3s. It is null until OnLoad
        /// assigns it, and UpdateClassificationDropdown returns false while it is null.
        /// </summary>
        private List<L1> dto;
        /// <summary>
        /// Set only in the constructors, and true only when the caller asked for view mode and also
        /// supplied a non-null classification.
        /// </summary>
        private readonly bool isView;
        /// <summary>
        /// Field initializers run before the constructor body, so GetLabelText can already use this
        /// service.
        /// </summary>
        IDataService dataServiceObj = Helper.DataServiceHelper.GetDataService();

        /// <summary>
        /// Filled by GetLabelText before the labels exist. levelOneText, levelTwoText and
        /// levelThreeText are also reused as the placeholder words in ResetDropdown.
        /// </summary>
        string levelOneText, levelTwoText, levelThreeText, levelTask, levelSubTask;
        /// <summary>
        /// Level one gets a "Prefix/" lead-in because group items are displayed as PrefixName
        /// joined to GroupName.
        /// </summary>
        public override void GetLabelText()
        {
            levelOneText = "Prefix/" + dataServiceObj.GetTerminology("L1");
            levelTwoText = dataServiceObj.GetTerminology("L2");
            levelThreeText = dataServiceObj.GetTerminology("L3");
            levelTask = dataServiceObj.GetTerminology("task");
            levelSubTask = dataServiceObj.GetTerminology("subtask");
        }

        public ClassificationEditorTS(XMLValue classificationValue, bool isView = false)
        {
            // GetLabelText must run first and InitializeComponent second, so the text is ready
            // when the labels are created just below.
            GetLabelText();
            InitializeComponent();
            lblLevelOne.Text = levelOneText + ":";
            lblLevelTwo.Text = levelTwoText + ":";
            lblLevelThree.Text = levelThreeText + ":";
            lblTask.Text = levelTask + ":";
            lblSubTask.Text = levelSubTask + ":";

            // SuggestAppend with ListItems filters typed text against each item's ToString, which
            // ComboboxItem maps to its Text.
            GroupDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            GroupDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            ClientDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            ClientDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            MatterDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            MatterDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            taskDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            taskDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            subTaskDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            subTaskDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;

            ClassificationXMLOB = classificationValue;
            // A null classification forces edit mode, since there is nothing to view.
            this.isView = isView && classificationValue != null;
        }
        /// <summary>
        /// Same as the other constructor, except that autocomplete is switched on only when
        /// enableSearch is true.
        /// </summary>
        public ClassificationEditorTS(XMLValue classificationValue, bool enableSearch, bool isView = false)
        {
            GetLabelText();
            InitializeComponent();
            lblLevelOne.Text = levelOneText + ":";
            lblLevelTwo.Text = levelTwoText + ":";
            lblLevelThree.Text = levelThreeText + ":";
            lblTask.Text = levelTask + ":";
            lblSubTask.Text = levelSubTask + ":";

            if (enableSearch)
            {
                GroupDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                GroupDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
                ClientDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                ClientDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
                MatterDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                MatterDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
                taskDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                taskDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
                subTaskDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                subTaskDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            }

            ClassificationXMLOB = classificationValue;
            this.isView = isView && classificationValue != null;
        }

        /// <summary>
        /// View mode locks the three main combos and hides Classify and Re-Sync, leaving Update
        /// Classification to switch back to edit mode. The task combos are not touched here;
        /// UpdateClassificationDropdown and the task handler set their enabled state.
        /// </summary>
        private void UpdateControlsVisibility(bool isView)
        {
            // Enable/disable dropdowns based on viewstate
            GroupDropDown.Enabled = !isView;
            ClientDropDown.Enabled = !isView;
            MatterDropDown.Enabled = !isView;
            ClassifyButton.Visible = !isView;
            SyncButton.Visible = !isView;
            DiscardButton.Visible = true;
            UpdateClassificationButton.Visible = isView;
        }

        /// <summary>
        /// async void override: the awaits let the form paint with the marquee running while the
        /// data loads, and base.OnLoad (which raises Load) runs only after the dropdowns are
        /// filled.
        /// </summary>
        protected override async void OnLoad(EventArgs e)
        {
            progressBar1.Visible = true;
            progressBar1.Style = ProgressBarStyle.Marquee;
            progressBar1.MarqueeAnimationSpeed = 50;
            progressBar1.Dock = DockStyle.Bottom;

            // The local data read runs on a worker thread, and the result is assigned back on the
            // UI thread after the await.
            dto = await System.Threading.Tasks.Task.Run(() => { return SyriZo.Helper.DataServiceHelper.GetDataService().LocalGCMTSData(); });
            // Full reset: placeholders plus every group, client and matter.
            await UpdateClassificationDropdown();

            // The preselection is driven only by the matter id, because the Matter branch of
            // UpdateClassificationDropdown derives the group and client from it. An id missing
            // from dto makes First throw inside that method, which then returns false, so the task
            // and sub-task preselection is skipped.
            if (ClassificationXMLOB?.TerminalNodeId != null && await UpdateClassificationDropdown(TORRIDORType.Matter, ClassificationXMLOB.TerminalNodeId ?? 0))
            {
                if (ClassificationXMLOB.TaskId > 0)
                {
                    // Only the Matter path fills taskDropDown, so the task lookup is meaningful
                    // only after the call above.
                    var task = taskDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == ClassificationXMLOB.TaskId);
                    if (task != null)
                    {
                        taskDropDown.SelectedIndex = taskDropDown.Items.IndexOf(task);
                        // Ensures the sub-task list for this task is filled before the sub-task
                        // lookup below. If setting SelectedIndex already raised the event, the
                        // handler's Tag comparison turns this call into a no-op.
                        taskDropDown_SelectedIndexChanged(null, null);
                    }
                }

                if (ClassificationXMLOB.SubTaskId > 0)
                {
                    var subtask = subTaskDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == ClassificationXMLOB.SubTaskId);
                    if (subtask != null)
                    {
                        subTaskDropDown.SelectedIndex = subTaskDropDown.Items.IndexOf(subtask);
                    }
                }
            }

            // Applied after loading so the view-mode lock covers the populated, preselected
            // combos.
            UpdateControlsVisibility(isView);

            base.OnLoad(e);
            this.BringToFront();
            this.Activate();
            this.Focus();

            // Hidden only at the end, after both the load and the preselection awaits have
            // finished.
            progressBar1.Visible = false;
        }

        /// <summary>
        /// An empty selection becomes -1, and so does the placeholder item, whose Value is -1.
        /// Either one counts as "not chosen".
        /// </summary>
        private void ClassifyButton_Click(object sender, EventArgs e)
        {
            var gIdSelected = ((ComboboxItem)GroupDropDown.SelectedItem)?.Value ?? -1;
            var cIdSelected = ((ComboboxItem)ClientDropDown.SelectedItem)?.Value ?? -1;
            var mIdSelected = ((ComboboxItem)MatterDropDown.SelectedItem)?.Value ?? -1;
            // Declared nullable so that a -1 can be turned into null further down.
            int? taskId = ((ComboboxItem)taskDropDown.SelectedItem)?.Value ?? -1;
            int? subTaskId = ((ComboboxItem)subTaskDropDown.SelectedItem)?.Value ?? -1;

            if (gIdSelected == -1 || cIdSelected == -1 || mIdSelected == -1)
            {
                ToastNotification("Please select all 3 classification.", 3000);
                return;
            }

            // A task is required only when the chosen matter has tasks, which is the only case
            // where the Matter branch enables taskDropDown. The same rule applies to sub-tasks,
            // which are enabled only when the chosen task has some.
            if (taskDropDown.Enabled && taskId == -1)
            {
                ToastNotification("Please select task classification.", 3000);
                return;
            }

            if (subTaskDropDown.Enabled && subTaskId == -1)
            {
                ToastNotification("Please select sub-task classification.", 3000);
                return;
            }

            // Example: matter 42 with no tasks gives XMLValue(42, null, null), and task 5 with
            // sub-task 9 gives XMLValue(42, 5, 9).
            taskId = taskId == -1 ? null : taskId;
            subTaskId = subTaskId == -1 ? null : subTaskId;

            ClassificationXMLOB = new XMLValue(mIdSelected, taskId, subTaskId);
            // On a modal dialog, setting DialogResult closes the form and returns OK to the
            // caller.
            DialogResult = DialogResult.OK;

            if (!taskDropDown.Enabled && !subTaskDropDown.Enabled)
            {
                taskId = taskId == -1 ? null : taskId;
                subTaskId = subTaskId == -1 ? null : subTaskId;
                ClassificationXMLOB = new XMLValue(mIdSelected, taskId, subTaskId);
                DialogResult = DialogResult.OK;
            }
        }

        #region "Classification Functions"

        /// <summary>
        /// Both buttons are disabled for the duration so a reset cannot run in the middle of a
        /// sync, and the finally block re-enables them even after a failure.
        /// UpdateClassificationDropdown catches its own errors, so this catch mainly covers the
        /// connectivity check.
        /// </summary>
        private async void SyncButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (await IsInternetConnectionAvailable(""))
                {
                    SyncButton.Enabled = false;
                    btnReset.Enabled = false;
                    // sync=true refreshes from the server, and then the null changeType with value
                    // -1 performs a full reset.
                    await UpdateClassificationDropdown(null, -1, true);
                }
                else
                {
                    ToastNotification("Unable to connect with velveza services.", 3000);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ClassificationEditor: btnSync_Click");
            }
            finally
            {
                SyncButton.Enabled = true;
                btnReset.Enabled = true;
            }
        }

        /// <summary>
        /// Runs in one of three modes: changeType with a real id cascades from that level,
        /// changeType with -1 re-widens the lists after a placeholder is chosen, and no changeType
        /// rebuilds every list. It returns false when dto is null or any step throws, and true
        /// otherwise.
        /// </summary>
        public override async System.Threading.Tasks.Task<bool> UpdateClassificationDropdown(TORRIDORType? changeType = null, int value = -1, bool sync = false)
        {
            try
            {
                // The whole form is disabled while the server call runs on a worker thread. The
                // finally block restores it even when the call throws, and the exception then
                // reaches the outer catch.
                if (sync)
                {
                    progressBar1.Visible = true;
                    progressBar1.Style = ProgressBarStyle.Marquee;
                    progressBar1.MarqueeAnimationSpeed = 50;
                    progressBar1.Dock = DockStyle.Bottom;

                    try
                    {
                        this.Enabled = false;
                        await System.Threading.Tasks.Task.Run(() => { return dataServiceObj.GCMTSModifiedAfter(); });
                        dto = dataServiceObj.LocalGCMTSData();
                    }
                    finally
                    {
                        this.Enabled = true;
                        progressBar1.Visible = false;
                    }
                }

                if (dto == null) return false;

                // Current selections are captured before ResetDropdown clears the items. Each one
                // is null when nothing is selected.
                var groupSelected = ((ComboboxItem)GroupDropDown.SelectedItem)?.Value;
                var clientSelected = ((ComboboxItem)ClientDropDown.SelectedItem)?.Value;
                var matterSelected = ((ComboboxItem)MatterDropDown.SelectedItem)?.Value;
                var taskSelected = ((ComboboxItem)taskDropDown.SelectedItem)?.Value;
                var subtaskSelected = ((ComboboxItem)subTaskDropDown.SelectedItem)?.Value;

                // Task lists start disabled on every call, and only the Matter branch with a real
                // id can enable taskDropDown again.
                taskDropDown.Enabled = false;
                subTaskDropDown.Enabled = false;

                if (value != -1)
                {
                    switch (changeType)
                    {
                        // Example: group 7 holds client 11 (matters 101, 102) and client 12
                        // (matter 103), so the client list becomes 11 and 12 and the matter list
                        // becomes 101, 102 and 103. First throws if the id is not in dto, and the
                        // catch handles it.
                        case TORRIDORType.Group:
                            groupSelected = value;
                            ResetDropdown(ClientDropDown, levelTwoText);
                            ResetDropdown(MatterDropDown, levelThreeText);
                            ResetDropdown(taskDropDown, "Task");
                            ResetDropdown(subTaskDropDown, "Sub-Task");
                            clientSelected = -1;
                            matterSelected = -1;
                            ClientDropDown.Items.AddRange(dto.First(l1 => l1.GroupId == groupSelected).L2s.Select(l2 => CreateComboboxItem(l2.ClientName, l2.ClientId)).ToArray());
                            MatterDropDown.Items.AddRange(dto.First(l1 => l1.GroupId == groupSelected).L2s.SelectMany(l2 => l2.L3s).Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                            break;
                        // The owning group is found by searching every L1 for the client id, and
                        // the matter list then holds only that client's matters.
                        case TORRIDORType.Client:
                            clientSelected = value;
                            ResetDropdown(MatterDropDown, levelThreeText);
                            ResetDropdown(taskDropDown, "Task");
                            ResetDropdown(subTaskDropDown, "Sub-Task");
                            groupSelected = dto.First(l1 => l1.L2s.Any(l2 => l2.ClientId == clientSelected)).GroupId;
                            matterSelected = -1;
                            MatterDropDown.Items.AddRange(dto.First(l1 => l1.GroupId == groupSelected).L2s.First(l2 => l2.ClientId == clientSelected).L3s.Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                            break;
                        // The group and then the client are derived from the matter id, so picking
                        // a matter fills the levels above it. The task list comes from the data
                        // service and is enabled only when it is not empty.
                        case TORRIDORType.Matter:
                            matterSelected = value;
                            ResetDropdown(taskDropDown, "Task");
                            ResetDropdown(subTaskDropDown, "Sub-Task");
                            groupSelected = dto.First(l1 => l1.L2s.Any(l2 => l2.L3s.Any(l3 => l3.MatterId == matterSelected))).GroupId;
                            clientSelected = dto.First(l1 => l1.GroupId == groupSelected).L2s.First(l2 => l2.L3s.Any(l3 => l3.MatterId == matterSelected)).ClientId;

                            var matterTasks = SyriZo.Helper.DataServiceHelper.GetDataService().GetMatterTasks(matterSelected.GetValueOrDefault());
                            if (matterTasks.Count > 0)
                            {
                                taskDropDown.Enabled = true;
                                taskDropDown.Items.AddRange(matterTasks.Select(t => CreateComboboxItem(t.MatterTaskName, t.MatterTaskId)).ToArray());
                            }
                            break;
                    }
                }
                else if (changeType != null)
                {
                    switch (changeType)
                    {
                        // With no group chosen, the lists widen to all clients and all matters
                        // across every group.
                        case TORRIDORType.Group:
                            ResetDropdown(ClientDropDown, levelTwoText);
                            ResetDropdown(MatterDropDown, levelThreeText);
                            ResetDropdown(taskDropDown, "Task");
                            ResetDropdown(subTaskDropDown, "Sub-Task");
                            clientSelected = -1;
                            matterSelected = -1;
                            ClientDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s).Select(l2 => CreateComboboxItem(l2.ClientName, l2.ClientId)).ToArray());
                            MatterDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s).SelectMany(l2 => l2.L3s).Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                            break;
                        // If a group is still selected, the matter list covers the whole group.
                        // Otherwise the client and matter lists are rebuilt from every group.
                        case TORRIDORType.Client:
                            ResetDropdown(MatterDropDown, levelThreeText);
                            ResetDropdown(taskDropDown, "Task");
                            ResetDropdown(subTaskDropDown, "Sub-Task");
                            if (groupSelected != -1)
                            {
                                MatterDropDown.Items.AddRange(dto.First(l1 => l1.GroupId == groupSelected).L2s.SelectMany(l2 => l2.L3s).Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                            }
                            else
                            {
                                ResetDropdown(ClientDropDown, levelTwoText);
                                ClientDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s).Select(l2 => CreateComboboxItem(l2.ClientName, l2.ClientId)).ToArray());

                                MatterDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s).SelectMany(l2 => l2.L3s).Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                            }
                            matterSelected = -1;
                            break;
                        // The matter list is narrowed by whichever of group and client is still
                        // selected, and holds all matters when neither is.
                        case TORRIDORType.Matter:
                            ResetDropdown(taskDropDown, "Task");
                            ResetDropdown(subTaskDropDown, "Sub-Task");
                            if (groupSelected != -1)
                            {
                                ResetDropdown(MatterDropDown, levelThreeText);
                                if (clientSelected != -1)
                                {
                                    MatterDropDown.Items.AddRange(dto.First(l1 => l1.GroupId == groupSelected).L2s.First(l2 => l2.ClientId == clientSelected).L3s.Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                                }
                                else
                                {
                                    MatterDropDown.Items.AddRange(dto.First(l1 => l1.GroupId == groupSelected).L2s.SelectMany(l2 => l2.L3s).Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                                }
                            }
                            else
                            {
                                ResetDropdown(MatterDropDown, levelThreeText);
                                MatterDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s).SelectMany(l2 => l2.L3s).Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                            }
                            break;
                    }
                }
                else
                {
                    // Full rebuild: every level gets its placeholder, and the tracked ids are
                    // cleared to -1.
                    ResetDropdown(GroupDropDown, levelOneText);
                    ResetDropdown(ClientDropDown, levelTwoText);
                    ResetDropdown(MatterDropDown, levelThreeText);
                    ResetDropdown(taskDropDown, "Task");
                    ResetDropdown(subTaskDropDown, "Sub-Task");
                    groupSelected = -1;
                    clientSelected = -1;
                    matterSelected = -1;
                    // A null PrefixName is treated as empty, so the text is just GroupName.
                    GroupDropDown.Items.AddRange(dto.Select(l1 => CreateComboboxItem((l1.PrefixName ?? "") + l1.GroupName, l1.GroupId)).ToArray());
                    // A count of 2 means the placeholder plus exactly one real entry. That entry
                    // is selected automatically and its id stored in Tag, so UpdateClassification
                    // treats it as already applied. This auto-select does not cascade to the lower
                    // levels.
                    if (GroupDropDown.Items.Count == 2)
                    {
                        GroupDropDown.SelectedIndex = GroupDropDown.Items.IndexOf(GroupDropDown.Items.Cast<ComboboxItem>().ElementAt(1)); //index 0 select text
                        GroupDropDown.Tag = ((ComboboxItem)GroupDropDown.SelectedItem).Value;
                    }

                    ClientDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s).Select(l2 => CreateComboboxItem(l2.ClientName, l2.ClientId)).ToArray());
                    if (ClientDropDown.Items.Count == 2)
                    {
                        ClientDropDown.SelectedIndex = ClientDropDown.Items.IndexOf(ClientDropDown.Items.Cast<ComboboxItem>().ElementAt(1)); //index 0 select text
                        ClientDropDown.Tag = ((ComboboxItem)ClientDropDown.SelectedItem).Value;
                    }

                    MatterDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s).SelectMany(l2 => l2.L3s).Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                    if (MatterDropDown.Items.Count == 2)
                    {
                        MatterDropDown.SelectedIndex = MatterDropDown.Items.IndexOf(MatterDropDown.Items.Cast<ComboboxItem>().ElementAt(1)); //index 0 select text
                        MatterDropDown.Tag = ((ComboboxItem)MatterDropDown.SelectedItem).Value;
                    }
                }

                // Reselects each level by id and records the ids in the Tags. IndexOf(null)
                // returns -1 when an id is absent, which clears the selection, and an id of -1
                // selects the placeholder. Setting SelectedIndex does not raise
                // SelectionChangeCommitted, so this does not loop back into UpdateClassification.
                if (changeType == TORRIDORType.Group)
                {
                    GroupDropDown.Tag = value;
                    ClientDropDown.Tag = clientSelected;
                    MatterDropDown.Tag = matterSelected;
                    GroupDropDown.SelectedIndex = GroupDropDown.Items.IndexOf(GroupDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == value));
                    ClientDropDown.SelectedIndex = ClientDropDown.Items.IndexOf(ClientDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == clientSelected));
                    MatterDropDown.SelectedIndex = MatterDropDown.Items.IndexOf(MatterDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == matterSelected));
                }
                else if (changeType == TORRIDORType.Client)
                {
                    GroupDropDown.Tag = groupSelected;
                    ClientDropDown.Tag = value;
                    MatterDropDown.Tag = matterSelected;
                    GroupDropDown.SelectedIndex = GroupDropDown.Items.IndexOf(GroupDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == groupSelected));
                    ClientDropDown.SelectedIndex = ClientDropDown.Items.IndexOf(ClientDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == value));
                    MatterDropDown.SelectedIndex = MatterDropDown.Items.IndexOf(MatterDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == matterSelected));
                }
                else if (changeType == TORRIDORType.Matter)
                {
                    GroupDropDown.Tag = groupSelected;
                    ClientDropDown.Tag = clientSelected;
                    MatterDropDown.Tag = value;
                    GroupDropDown.SelectedIndex = GroupDropDown.Items.IndexOf(GroupDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == groupSelected));
                    ClientDropDown.SelectedIndex = ClientDropDown.Items.IndexOf(ClientDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == clientSelected));
                    MatterDropDown.SelectedIndex = MatterDropDown.Items.IndexOf(MatterDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == value));
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception message is compared with the status names "Unauthorized" and
                // "Forbidden", and a match opens the authentication dialog modally before the
                // error is reported.
                if (ex.Message.Equals(HttpStatusCode.Unauthorized.ToString()) || ex.Message.Equals(HttpStatusCode.Forbidden.ToString()))
                {
                    AuthenticationDialog.Instance.ShowDialog();
                }
                var metaData = new Metadata();
                // Whatever the thrower stored under the "LogMsg" key in ex.Data is attached to the
                // Bugsnag report.
                metaData.AddToTab("LogMsg", ex.Data?["LogMsg"]);
                await BugsnagHelper.NotifyAsync(ex, metaData);
                Log.Error(ex, "ClassificationEditor Dialog : SyncButton_Click");

                return false;
            }
        }

        /// <summary>
        /// Tag is set to "" so that int.TryParse later yields 0, meaning any nonzero id committed
        /// next counts as a change. The placeholder always sits at index 0 with Value -1 and is
        /// selected.
        /// </summary>
        private void ResetDropdown(ComboBox c, string placeHolder)
        {
            c.Tag = "";
            c.Items.Clear();
            c.Items.Insert(0, new ComboboxItem() { Text = $"Select {placeHolder}...", Value = -1 });
            c.SelectedIndex = 0;
        }

        private ComboboxItem CreateComboboxItem(string name, int value)
        {
            return new ComboboxItem() { Text = name, Value = value };
        }

        /// <summary>
        /// SelectionChangeCommitted fires only for user-driven changes, not for the programmatic
        /// SelectedIndex assignments made during a refill.
        /// </summary>
        private void GroupDropDown_SelectionChangeCommitted(object sender, EventArgs e)
        {
            UpdateClassification(sender, TORRIDORType.Group);
        }

        private void ClientDropDown_SelectionChangeCommitted(object sender, EventArgs e)
        {
            UpdateClassification(sender, TORRIDORType.Client);
        }

        private void MatterDropDown_SelectionChangeCommitted(object sender, EventArgs e)
        {
            UpdateClassification(sender, TORRIDORType.Matter);
        }

        /// <summary>
        /// The ComboBox uses ToString for both the displayed text and autocomplete matching. Value
        /// carries the id, and -1 marks a placeholder.
        /// </summary>
        public class ComboboxItem
        {
            public string Text { get; set; }
            public int Value { get; set; }

            public override string ToString()
            {
                return this.Text;
            }
        }

        private void DiscardButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// A missing or unparsable Tag parses to 0. Example: with GroupDropDown.Tag set to 7,
        /// committing group 7 again returns early and nothing is refilled.
        /// </summary>
        private async void UpdateClassification(object sender, TORRIDORType type)
        {
            ComboboxItem cmbItem = (sender as ComboBox).SelectedItem as ComboboxItem;
            if (cmbItem != null)
            {
                if (type == TORRIDORType.Group)
                {
                    int.TryParse(GroupDropDown.Tag?.ToString(), out int groupId);
                    if (groupId == cmbItem.Value) return;
                }
                else if (type == TORRIDORType.Client)
                {
                    int.TryParse(ClientDropDown.Tag?.ToString(), out int clientId);
                    if (clientId == cmbItem.Value) return;
                }
                else if (type == TORRIDORType.Matter)
                {
                    int.TryParse(MatterDropDown.Tag?.ToString(), out int matterId);
                    if (matterId == cmbItem.Value) return;
                }
                await UpdateClassificationDropdown(type, cmbItem.Value);
            }
        }

        #endregion

        /// <summary>
        /// When focus leaves, typed text that matches no item leaves SelectedIndex at -1, and this
        /// snaps it back to the placeholder. Any real selection goes through the commit path, where
        /// the Tag check skips a refill if the id was already applied.
        /// </summary>
        private void MatterDropDown_Validated(object sender, EventArgs e)
        {
            if (MatterDropDown.Items.Count == 0) return;
            ComboBox c = (ComboBox)sender;
            if (c.SelectedIndex == -1 || c.SelectedIndex == 0)
            {
                c.SelectedIndex = 0;
                return;
            }
            MatterDropDown_SelectionChangeCommitted(sender, e);
        }

        /// <summary>
        /// Same focus-leave handling as MatterDropDown_Validated, applied to the client level.
        /// </summary>
        private void ClientDropDown_Validated(object sender, EventArgs e)
        {
            if (ClientDropDown.Items.Count == 0) return;
            ComboBox c = (ComboBox)sender;
            if (c.SelectedIndex == -1 || c.SelectedIndex == 0)
            {
                c.SelectedIndex = 0;
                return;
            }
            ClientDropDown_SelectionChangeCommitted(sender, e);
        }

        /// <summary>
        /// Same focus-leave handling as MatterDropDown_Validated, applied to the group level.
        /// </summary>
        private void GroupDropDown_Validated(object sender, EventArgs e)
        {
            if (GroupDropDown.Items.Count == 0) return;
            ComboBox c = (ComboBox)sender;
            if (c.SelectedIndex == -1 || c.SelectedIndex == 0)
            {
                c.SelectedIndex = 0;
                return;
            }
            GroupDropDown_SelectionChangeCommitted(sender, e);
        }

        /// <summary>
        /// Unlocks the main combos and brings back Classify and Re-Sync without reloading any data.
        /// </summary>
        private void UpdateClassificationButton_Click(object sender, EventArgs e)
        {
            UpdateControlsVisibility(false);
        }

        /// <summary>
        /// Closes the open list on each key press, so typing works against the autocomplete
        /// suggestions instead.
        /// </summary>
        private void MatterDropDown_KeyPress(object sender, KeyPressEventArgs e)
        {
            MatterDropDown.DroppedDown = false;
        }

        /// <summary>
        /// Closes the list whenever the index changes, including changes made by autocomplete.
        /// </summary>
        private void ClientDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClientDropDown.DroppedDown = false;
        }

        private void GroupDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            GroupDropDown.DroppedDown = false;
        }

        private void ClientDropDown_KeyPress(object sender, KeyPressEventArgs e)
        {
            ClientDropDown.DroppedDown = false;
        }

        /// <summary>
        /// The hover colour is restored on MouseLeave to the designer's 43, 87, 154. The Reset and
        /// Re-Sync buttons use the same pair.
        /// </summary>
        private void ClassifyButton_MouseEnter(object sender, EventArgs e)
        {
            ClassifyButton.BackColor = Color.FromArgb(0, 32, 80);
        }

        private void ClassifyButton_MouseLeave(object sender, EventArgs e)
        {
            ClassifyButton.BackColor = Color.FromArgb(43, 87, 154);
        }

        private void btnReset_MouseEnter(object sender, EventArgs e)
        {
            btnReset.BackColor = Color.FromArgb(0, 32, 80);
        }

        private void btnReset_MouseLeave(object sender, EventArgs e)
        {
            btnReset.BackColor = Color.FromArgb(43, 87, 154);
        }

        /// <summary>
        /// Also fires when ResetDropdown selects the task placeholder. Since an empty Tag parses to
        /// 0, which differs from -1, that path records -1 and clears and disables the sub-task
        /// list.
        /// </summary>
        private void taskDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboboxItem cmbItem = taskDropDown.SelectedItem as ComboboxItem;
            int.TryParse(taskDropDown.Tag?.ToString(), out int taskId);

            // The Tag comparison stops repeated events for the same task from reloading its
            // sub-tasks.
            if (taskId != cmbItem.Value)
            {
                taskDropDown.Tag = cmbItem.Value;

                // A positive id loads that task's sub-tasks, and the sub-task list is enabled only
                // if there are any.
                if (cmbItem.Value > 0)
                {
                    ResetDropdown(subTaskDropDown, "Sub-Task");
                    subTaskDropDown.SelectedIndex = subTaskDropDown.Items.IndexOf(subTaskDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == -1));

                    var subTasks = SyriZo.Helper.DataServiceHelper.GetDataService().GetTaskSubTasks(cmbItem.Value);
                    if (subTasks.Count > 0)
                    {
                        subTaskDropDown.Enabled = true;
                        subTaskDropDown.Items.AddRange(subTasks.Select(st => CreateComboboxItem(st.MatterSubTaskName, st.MatterSubTaskId)).ToArray());
                    }
                    else
                    {
                        subTaskDropDown.Enabled = false;
                    }
                }
                else
                {
                    ResetDropdown(subTaskDropDown, "Sub-Task");
                    subTaskDropDown.SelectedIndex = subTaskDropDown.Items.IndexOf(subTaskDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == -1));
                    subTaskDropDown.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Clicking the form background moves focus to Classify, which raises Validated on
        /// whichever combo held focus.
        /// </summary>
        private void ClassificationEditorTS_Click(object sender, EventArgs e)
        {
            ClassifyButton.Focus();
        }

        private void SyncButton_MouseEnter(object sender, EventArgs e)
        {
            SyncButton.BackColor = Color.FromArgb(0, 32, 80);
        }

        private void SyncButton_MouseLeave(object sender, EventArgs e)
        {
            SyncButton.BackColor = Color.FromArgb(43, 87, 154);
        }

        private void GroupDropDown_KeyPress(object sender, KeyPressEventArgs e)
        {
            GroupDropDown.DroppedDown = false;
        }

        /// <summary>
        /// Rebuilds every list from the cached dto without contacting the server, with both buttons
        /// locked until it finishes.
        /// </summary>
        private async void btnReset_Click(object sender, EventArgs e)
        {
            try
            {
                btnReset.Enabled = false;
                SyncButton.Enabled = false;
                await UpdateClassificationDropdown();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ClassificationEditor: btnReset_Click");
            }
            finally
            {
                btnReset.Enabled = true;
                SyncButton.Enabled = true;
            }
        }
    }
}
