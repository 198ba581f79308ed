/*
 * A modal WinForms dialog that lets the user pick a three-level classification (group, client,
 * matter) from cascading combo boxes and hands back the chosen matter id as a new XMLValue. The
 * constructor sets the level captions from terminology lookups, and OnLoad fills the lists through
 * UpdateClassificationDropdown, seeded with any existing terminal node. Each committed selection
 * goes through UpdateClassification, which compares it with the value last stored in the combo's
 * Tag and, if it changed, refetches the data off the UI thread, filters the other two lists around
 * it, rebuilds all three and reselects. Classify needs all three levels chosen; Re-Sync and Reset
 * reload unfiltered lists, Re-Sync passing the sync flag to the data service.
 */
using Bugsnag;
using SyriZo.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SyriZo
{
    public class ClassificationEditor : IClassificationEditor
    {
        /// <summary>
        /// Holds the incoming classification on entry, whose TerminalNodeId seeds the lists in
        /// OnLoad; replaced by a new XMLValue built from the matter id only when Classify succeeds,
        /// so callers read it after an OK result.
        /// </summary>
        public XMLValue ClassificationXMLOB;

        /// <summary>
        /// Created once at construction and used only for terminology lookups;
        /// UpdateClassificationDropdown asks the helper for a data service again on every call.
        /// </summary>
        private readonly IDataService dataServiceObj = SyriZo.Helper.DataServiceHelper.GetDataService();
        /// <summary>
        /// Filled by GetLabelText and used twice: as label captions with a trailing colon, and as
        /// the "Select ..." text of each list's placeholder item.
        /// </summary>
        private string levelOneText, levelTwoText, levelThreeText;
        private bool isView;
        public override void GetLabelText()
        {
            levelOneText = "Prefix/" + dataServiceObj.GetTerminology("L1");
            levelTwoText = dataServiceObj.GetTerminology("L2");
            levelThreeText = dataServiceObj.GetTerminology("L3");
        }
        /// <summary>
        /// Always turns on suggest-append autocomplete drawn from the list items. View mode is kept
        /// only when a classification was passed in, since a null value leaves nothing to show
        /// read-only.
        /// </summary>
        public ClassificationEditor(XMLValue classificationValue, bool isView = false)
        {
            GetLabelText();
            InitializeComponent();
            lblLevelOne.Text = levelOneText + ":";
            lblLevelTwo.Text = levelTwoText + ":";
            lblLevelThree.Text = levelThreeText + ":";
            GroupDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            GroupDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            ClientDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            ClientDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            MatterDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            MatterDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;

            ClassificationXMLOB = classificationValue;
            this.isView = isView && classificationValue != null;
        }
        /// <summary>
        /// Same setup as the other constructor, except that autocomplete is switched on only when
        /// enableSearch is true; otherwise the combos keep the settings made in
        /// InitializeComponent.
        /// </summary>
        public ClassificationEditor(XMLValue classificationValue,bool enableSearch,bool isView = false)
        {
            GetLabelText();
            InitializeComponent();
            lblLevelOne.Text = levelOneText + ":";
            lblLevelTwo.Text = levelTwoText + ":";
            lblLevelThree.Text = levelThreeText + ":";
            if (enableSearch)
            {
                GroupDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                GroupDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
                ClientDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                ClientDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
                MatterDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                MatterDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            }
            ClassificationXMLOB = classificationValue;
            this.isView = isView && classificationValue != null;
        }

        /// <summary>
        /// View mode locks the three combos and swaps Classify and Re-Sync for the Update
        /// Classification button, which calls this again with false to unlock editing. Discard
        /// stays visible in both modes, and Reset is left as it is.
        /// </summary>
        private void UpdateControlsVisibility(bool isView)
        {
            GroupDropDown.Enabled = !isView;
            ClientDropDown.Enabled = !isView;
            MatterDropDown.Enabled = !isView;
            ClassifyButton.Visible = !isView;
            SyncButton.Visible = !isView;
            DiscardButton.Visible = true;
            UpdateClassificationButton.Visible = isView;
        }

        protected override void OnLoad(EventArgs e)
        {
            // With a terminal node present, the lists are filtered from the matter upward. For
            // example, a TerminalNodeId of 42 finds matter 42's client, narrows the clients to it,
            // derives the group, and selects all three. The task is not awaited, so the visibility
            // and activation steps below run while the fetch is still under way.
            if (ClassificationXMLOB?.TerminalNodeId != null)
            {
                UpdateClassificationDropdown(TORRIDORType.Matter, ClassificationXMLOB.TerminalNodeId.GetValueOrDefault(), false);
            }
            else
            {
                UpdateClassificationDropdown(null, -1, false);
            }
            UpdateControlsVisibility(isView);
            base.OnLoad(e);
            this.BringToFront();
            this.Activate();
            this.Focus();
        }

        /// <summary>
        /// Must run after the lists are cleared and before AddRange so that each placeholder sits
        /// at index 0. Its value of -1 is the "nothing chosen" sentinel tested by
        /// ClassifyButton_Click, UpdateClassificationDropdown and the Validated handlers.
        /// </summary>
        private void InitializeDropdowns()
        {
            GroupDropDown.Items.Insert(0, new ComboboxItem() { Text = "Select " + levelOneText + "...", Value = -1 });
            ClientDropDown.Items.Insert(0, new ComboboxItem() { Text = "Select " + levelTwoText + "...", Value = -1 });
            MatterDropDown.Items.Insert(0, new ComboboxItem() { Text = "Select " + levelThreeText + "...", Value = -1 });

            GroupDropDown.SelectedIndex = 0;
            ClientDropDown.SelectedIndex = 0;
            MatterDropDown.SelectedIndex = 0;

        }

        private void ClassifyButton_Click(object sender, EventArgs e)
        {
            // A null SelectedItem counts as -1, the same as the placeholder, so a combo left
            // without a selection blocks classification just like an unchosen level.
            var groupID = ((ComboboxItem)GroupDropDown.SelectedItem)?.Value ?? -1;
            var clientId = ((ComboboxItem)ClientDropDown.SelectedItem)?.Value ?? -1;
            var matterId = ((ComboboxItem)MatterDropDown.SelectedItem)?.Value ?? -1;
            if (groupID == -1 || clientId == -1 || matterId == -1)
            {
                Constants.ToastNotification("Please select all 3 classification.", 3000);
                return;
            }

            // Only the matter id is kept; group and client serve only to narrow the choice.
            // Setting DialogResult closes the modal dialog with OK.
            ClassificationXMLOB = new XMLValue(matterId);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Both reload buttons are disabled for the whole refetch so that a second reload cannot
        /// overlap it. The finally block re-enables them on every path, including when no
        /// connection is found. UpdateClassificationDropdown catches its own errors, so the catch
        /// here mainly covers the connectivity check.
        /// </summary>
        private async void SyncButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (await Constants.IsInternetConnectionAvailable())
                {
                    this.SyncButton.Enabled = false;
                    this.btnReset.Enabled = false;
                   // Passes sync as true and no filter, so the lists come back complete with the
                   // placeholders selected.
                   await this.UpdateClassificationDropdown(null, -1, true);
                   
                }
                else
                {
                    Constants.ToastNotification("Unable to connect with velveza services.", 3000);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "ClassificationEditor: btnSync_Click");
            }
            finally
            {
                this.SyncButton.Enabled = true;
                this.btnReset.Enabled = true;
            }
        }

        /// <summary>
        /// Returns false when the data service yields nothing or an exception is caught, and true
        /// after the lists are rebuilt. The fetch runs on the thread pool, and the code after the
        /// await resumes on the form's thread, where the combos are touched. A value other than -1
        /// means a concrete item of changeType was picked and the other levels are filtered around
        /// it. A value of -1 means a placeholder was committed, or the caller wants an unfiltered
        /// reload when changeType is also null.
        /// </summary>
        public override async Task<bool> UpdateClassificationDropdown(TORRIDORType? changeType = null, int value = -1, bool sync = false)
        {
            try
            {
                GroupsClientsMatters dto = await Task.Run(() => {
                    return DataServiceHelper.GetDataService().TORRIDORData(sync);
                });
                if (dto == null)
                {
                    return false;
                }

                // Captures the current selections before the lists are cleared; each branch below
                // keeps them, resets them to -1, or replaces them with an item the filter forces.
                int? groupSelected = ((ComboboxItem)GroupDropDown.SelectedItem)?.Value;
                int? clientSelected = ((ComboboxItem)ClientDropDown.SelectedItem)?.Value;
                int? matterSelected = ((ComboboxItem)MatterDropDown.SelectedItem)?.Value;

                if (value != -1)
                {
                    switch (changeType)
                    {
                        // Picking a group keeps the old client only if it matches the group
                        // currently shown in the combo. Clients narrow to the picked group, and
                        // the old matter survives only if its client is among them. Example:
                        // picking group 5 (clients 10 and 11) while client 12 of group 6 was
                        // chosen resets the client to -1, and the matters become those of clients
                        // 10 and 11.
                        case TORRIDORType.Group:
                        {
                            if (clientSelected != -1)
                            {
                                if (!dto.Clients.Any(x => x.ClientId == clientSelected && x.GroupId == groupSelected))
                                {
                                    clientSelected = -1;
                                }
                            }
                            dto.Clients = dto.Clients.Where(x => x.GroupId == value).ToList();
                            var clientids = dto.Clients.Select(y => y.ClientId);
                            if (matterSelected != -1)
                            {
                                if (!dto.Matters.Any(x => x.MatterId == matterSelected && clientids.Contains(x.ClientId)))
                                {
                                    matterSelected = -1;
                                }
                            }

                            if (clientSelected != -1)
                            {
                                dto.Matters = dto.Matters.Where(x => x.ClientId == clientSelected).ToList();
                            }
                            else
                            {
                                dto.Matters = dto.Matters.Where(x => clientids.Contains(x.ClientId)).ToList();
                            }
                        }
                                break;

                        // Picking a client narrows the groups to its own group and auto-selects it
                        // when found. All clients of that group stay choosable, and the matters
                        // narrow to the picked client. Example: client 10 in group 5 with only
                        // matter 100 selects group 5 and matter 100.
                        case TORRIDORType.Client:
                            {
                                var clientgroupid = dto.Clients.FirstOrDefault(x => x.ClientId == value).GroupId;
                                if (groupSelected != -1)
                                {
                                    if (!dto.Groups.Any(x => x.GroupId == groupSelected && x.GroupId == clientgroupid))
                                    {
                                        groupSelected = -1;
                                    }
                                }
                                if (matterSelected != -1)
                                {
                                    if (!dto.Matters.Any(x => x.MatterId == matterSelected && x.ClientId == value))
                                    {
                                        matterSelected = -1;
                                    }
                                }
                                dto.Groups = dto.Groups.Where(x => x.GroupId == clientgroupid).ToList();
                                if (dto.Groups.Count == 1)
                                {
                                    groupSelected = dto.Groups.First().GroupId;
                                }
                                // Uses the already narrowed group list, so sibling clients in the
                                // same group stay in the list.
                                dto.Clients = dto.Clients.Where(x => dto.Groups.Select(y => y.GroupId).ToList().Contains(x.GroupId)).ToList();
                                dto.Matters = dto.Matters.Where(x => x.ClientId == value).ToList();
                                if (dto.Matters.Count == 1)
                                {
                                    matterSelected = dto.Matters.First().MatterId;
                                }
                            }
                                break;

                        case TORRIDORType.Matter:
                            {
                                // An unknown matter id, such as a stored node missing from fresh
                                // data, clears changeType. The lists then stay unfiltered, and the
                                // selection block after the rebuild is skipped, leaving the
                                // placeholders selected.
                                var matterclientid = dto.Matters.FirstOrDefault(x => x.MatterId == value)?.ClientId;
                                if (matterclientid == null)
                                {
                                    changeType = null;
                                    break;
                                }
                                if (clientSelected != -1)
                                {
                                    if (!dto.Clients.Any(x => x.ClientId == clientSelected && x.ClientId == matterclientid))
                                    {
                                        clientSelected = -1;
                                    }
                                }
                                // Narrows the clients to the matter's client, so when that client
                                // exists it is the single entry and becomes the selection. Its
                                // groups are then narrowed and auto-selected the same way.
                                dto.Clients = dto.Clients.Where(x => x.ClientId == matterclientid).ToList();
                                if (dto.Clients.Count == 1)
                                {
                                    clientSelected = dto.Clients.First().ClientId;
                                }
                                var clientgroupids = dto.Clients.Select(y => y.GroupId);
                                if (groupSelected != -1)
                                {
                                    if (!dto.Groups.Any(x => x.GroupId == groupSelected && clientgroupids.Contains(x.GroupId)))
                                    {
                                        groupSelected = -1;
                                    }
                                }
                                dto.Groups = dto.Groups.Where(x => clientgroupids.Contains(x.GroupId)).ToList();
                                if (dto.Groups.Count == 1)
                                {
                                    groupSelected = dto.Groups.First().GroupId;
                                }

                                // The matters narrow to the matter's client only when some group
                                // or client ended up selected; if both are -1, the full matter
                                // list is shown.
                                if (groupSelected != -1 || clientSelected != -1)
                                {
                                    dto.Matters = dto.Matters.Where(x => x.ClientId == matterclientid).ToList();
                                }
                            }
                                break;

                        default:
                            break;
                    }
                }
                else
                {
                    // Placeholder branch: committing the group placeholder clears the lower levels
                    // without filtering. The client placeholder limits clients and matters to the
                    // selected group and clears the matter. The matter placeholder keeps the
                    // filters only when both a group and a client are chosen.
                    if (changeType != null)
                    {
                        switch (changeType)
                        {
                            case TORRIDORType.Group:
                                clientSelected = -1;
                                matterSelected = -1;
                                break;

                            case TORRIDORType.Client:
                                if (groupSelected != -1)
                                {
                                    dto.Clients = dto.Clients.Where(y => y.GroupId == groupSelected).ToList();
                                    dto.Matters = dto.Matters.Where(y => dto.Clients.Select(z => z.ClientId).ToList().Contains(y.ClientId)).ToList();
                                }
                                matterSelected = -1;
                                break;

                            case TORRIDORType.Matter:
                                if (groupSelected != -1 && clientSelected != -1)
                                {
                                    dto.Clients = dto.Clients.Where(y => y.GroupId == groupSelected).ToList();
                                    dto.Matters = dto.Matters.Where(y => y.ClientId == clientSelected).ToList();
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                // The order matters: clear, then insert the placeholders, then append the data so
                // each placeholder stays at index 0 and is the default selection.
                EmptyClassificationDropdown();
                InitializeDropdowns();
                // A group without a prefix contributes an empty string, and the prefix and name
                // are joined with no separator between them.
                GroupDropDown.Items.AddRange(dto.Groups.Select(x => CreateComboboxItem(string.Concat(x.GroupPrefix?.PrefixName ?? "", x.GroupName), x.GroupId)).ToArray());
                ClientDropDown.Items.AddRange(dto.Clients.Select(x => CreateComboboxItem(x.ClientName, x.ClientId)).ToArray());
                MatterDropDown.Items.AddRange(dto.Matters.Select(x => CreateComboboxItem(x.MatterName, x.MatterId)).ToArray());
                // Each branch records in Tag the value now applied to each combo, which
                // UpdateClassification compares against to skip repeat commits. It then selects
                // the matching items; a -1 selects the placeholder. When changeType is null, the
                // Tags stay empty and the placeholders stay selected.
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
                // Unauthorized and forbidden responses are recognised only by the exception
                // message equalling the status name, such as "Unauthorized". The sign-in dialog is
                // shown modally, with no retry, and the error is still reported and logged.
                if (ex.Message.Equals(HttpStatusCode.Unauthorized.ToString()) || ex.Message.Equals(HttpStatusCode.Forbidden.ToString()))
                {
                    AuthenticationDialog.Instance.ShowDialog();
                }
                var meta = new Metadata();
                // Forwards any "LogMsg" entry that the data layer attached to the exception's
                // Data, giving the Bugsnag report extra context.
                meta.AddToTab("LogMsg", ex.Data?["LogMsg"]);
                await BugsnagHelper.NotifyAsync(ex, meta);
                Serilog.Log.Error(ex, "ClassificationEditor Dialog : SyncButton_Click");
                return false;
            }
        }

        /// <summary>
        /// Tags are set to an empty string, which int.TryParse rejects, so UpdateClassification
        /// then treats the previous value as 0 and any real pick or placeholder (-1) triggers a
        /// refresh.
        /// </summary>
        private void EmptyClassificationDropdown()
        {
            GroupDropDown.Tag = "";
            GroupDropDown.Items.Clear();

            ClientDropDown.Tag = "";
            ClientDropDown.Items.Clear();

            MatterDropDown.Tag = "";
            MatterDropDown.Items.Clear();
        }

        private ComboboxItem CreateComboboxItem(string name, int value)
        {
            return new ComboboxItem
            {
                Text = name,
                Value = value
            };
        }

        /// <summary>
        /// The combos display ToString when no display member is set, so Text is both what the user
        /// sees and what list-item autocomplete matches against; Value carries the id, or -1 for a
        /// placeholder.
        /// </summary>
        public class ComboboxItem
        {
            public string Text { get; set; }
            public int Value { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// SelectionChangeCommitted is raised for user selections, not for the SelectedIndex
        /// assignments made during a rebuild, so refilling the lists does not re-enter this path.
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
        /// DiscardButton is also the form's CancelButton and has DialogResult Cancel in the
        /// designer, so Escape ends the dialog the same way.
        /// </summary>
        private void DiscardButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Skips the refresh when the committed value equals the Tag stored by the last rebuild.
        /// Example: with Tag 5, re-picking group 5 returns at once, while picking 7 refilters. The
        /// update task is not awaited; its own catch handles failures.
        /// </summary>
        private void UpdateClassification(object sender, TORRIDORType type)
        {
            ComboBox cmb = (ComboBox)sender;
            var selectedValue = cmb.SelectedItem as ComboboxItem;
            if (selectedValue != null)
            {
                if (type == TORRIDORType.Group)
                {
                    int prev = 0;
                    // If TryParse fails, as on an empty Tag after a reset, prev is 0, so any id
                    // other than 0 counts as a change.
                    int.TryParse(GroupDropDown.Tag?.ToString(), out prev);
                    if (prev == selectedValue.Value)
                    {
                        return;
                    }
                }
                else if (type == TORRIDORType.Client)
                {
                    int prev = 0;
                    int.TryParse(ClientDropDown.Tag?.ToString(), out prev);
                    if (prev == selectedValue.Value)
                    {
                        return;
                    }

                }
                else if (type == TORRIDORType.Matter)
                {
                    int prev = 0;
                    int.TryParse(MatterDropDown.Tag?.ToString(), out prev);
                    if (prev == selectedValue.Value)
                    {
                        return;
                    }
                }
                UpdateClassificationDropdown(type, selectedValue.Value);

            }
        }

        /// <summary>
        /// Runs when focus leaves the combo, which covers selections reached by typing. Before the
        /// first load there are no items and nothing is done. No selection (-1) snaps back to the
        /// placeholder, and a real item goes through the commit handler, where the Tag check makes
        /// a repeat a no-op.
        /// </summary>
        private void MatterDropDown_Validated(object sender, EventArgs e)
        {
            if (MatterDropDown.Items.Count == 0)
            {
                return;
            }

            var ctrl = (ComboBox)sender;

            if (ctrl.SelectedIndex == -1 || ctrl.SelectedIndex == 0)
            {
                ctrl.SelectedIndex = 0;
            }
            else if (ctrl.SelectedIndex != 0)
            {
                MatterDropDown_SelectionChangeCommitted(sender, e);
            }
        }

        /// <summary>
        /// Same rule as the matter combo: an empty list is ignored, no selection returns to the
        /// placeholder, and a real item is passed to the commit handler.
        /// </summary>
        private void ClientDropDown_Validated(object sender, EventArgs e)
        {
            if (ClientDropDown.Items.Count == 0)
            {
                return;
            }

            var ctrl = (ComboBox)sender;

            if (ctrl.SelectedIndex == -1 || ctrl.SelectedIndex == 0)
            {
                ctrl.SelectedIndex = 0;
            }
            else if (ctrl.SelectedIndex != 0)
            {
                ClientDropDown_SelectionChangeCommitted(sender, e);
            }
        }

        /// <summary>
        /// Same rule again for the group combo: placeholder on no selection, commit handler for a
        /// real item.
        /// </summary>
        private void GroupDropDown_Validated(object sender, EventArgs e)
        {
            if (GroupDropDown.Items.Count == 0)
            {
                return;
            }

            var ctrl = (ComboBox)sender;

            if (ctrl.SelectedIndex == -1 || ctrl.SelectedIndex == 0)
            {
                ctrl.SelectedIndex = 0;
            }
            else if (ctrl.SelectedIndex != 0)
            {
                GroupDropDown_SelectionChangeCommitted(sender, e);
            }

        }

        /// <summary>
        /// Leaves view mode for this dialog instance only; isView itself is not changed.
        /// </summary>
        private void UpdateClassificationButton_Click(object sender, EventArgs e)
        {
            UpdateControlsVisibility(false);
        }

        /// <summary>
        /// Closes the open list whenever a key is typed, so autocomplete suggestions show instead
        /// of the full list. The group and client combos also close it on index change, but the
        /// matter combo does not.
        /// </summary>
        private void MatterDropDown_KeyPress(object sender, KeyPressEventArgs e)
        {
            MatterDropDown.DroppedDown = false;
        }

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
        /// Hover feedback: darker on enter, and on leave the colour goes back to the base colour
        /// set in InitializeComponent; Reset and Re-Sync use the same pair.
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
        /// Reloads the lists without the sync flag and without any filter, returning all three
        /// combos to their placeholders. Both reload buttons stay disabled until the reload
        /// finishes or fails.
        /// </summary>
        private async void btnReset_Click(object sender, EventArgs e)
        {
            try
            {
                this.btnReset.Enabled = false;
                this.SyncButton.Enabled = false;
                await this.UpdateClassificationDropdown(null, -1, false);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "ClassificationEditor: btnReset_Click");
            }
            finally
            {
                this.btnReset.Enabled = true;
                this.SyncButton.Enabled = true;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Container for designer-created components; Dispose releases it along with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox GroupDropDown;
        private System.Windows.Forms.Button ClassifyButton;
        private System.Windows.Forms.ComboBox MatterDropDown;
        private System.Windows.Forms.ComboBox ClientDropDown;
        private System.Windows.Forms.Button SyncButton;
        private System.Windows.Forms.Label lblLevelOne;
        private System.Windows.Forms.Label lblLevelThree;
        private System.Windows.Forms.Label lblLevelTwo;
        private System.Windows.Forms.Button DiscardButton;
        private System.Windows.Forms.Button UpdateClassificationButton;
        private System.Windows.Forms.Button btnReset;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components can be null when the designer added nothing to it, hence the check before
            // disposing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClassificationEditor));
            this.GroupDropDown = new System.Windows.Forms.ComboBox();
            this.ClassifyButton = new System.Windows.Forms.Button();
            this.MatterDropDown = new System.Windows.Forms.ComboBox();
            this.ClientDropDown = new System.Windows.Forms.ComboBox();
            this.lblLevelOne = new System.Windows.Forms.Label();
            this.lblLevelThree = new System.Windows.Forms.Label();
            this.lblLevelTwo = new System.Windows.Forms.Label();
            this.DiscardButton = new System.Windows.Forms.Button();
            this.UpdateClassificationButton = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.SyncButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // GroupDropDown
            // 
            this.GroupDropDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.GroupDropDown.FormattingEnabled = true;
            this.GroupDropDown.Location = new System.Drawing.Point(38, 30);
            this.GroupDropDown.Name = "GroupDropDown";
            this.GroupDropDown.Size = new System.Drawing.Size(348, 22);
            this.GroupDropDown.TabIndex = 1;
            this.GroupDropDown.SelectedIndexChanged += new System.EventHandler(this.GroupDropDown_SelectedIndexChanged);
            this.GroupDropDown.SelectionChangeCommitted += new System.EventHandler(this.GroupDropDown_SelectionChangeCommitted);
            this.GroupDropDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.GroupDropDown_KeyPress);
            this.GroupDropDown.Validated += new System.EventHandler(this.GroupDropDown_Validated);
            // 
            // ClassifyButton
            // 
            this.ClassifyButton.BackColor = System.Drawing.Color.FromArgb(43, 87, 154);
            this.ClassifyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ClassifyButton.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClassifyButton.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClassifyButton.Location = new System.Drawing.Point(134, 168);
            this.ClassifyButton.Name = "ClassifyButton";
            this.ClassifyButton.Size = new System.Drawing.Size(75, 32);
            this.ClassifyButton.TabIndex = 4;
            this.ClassifyButton.Text = "Classify";
            this.ClassifyButton.UseVisualStyleBackColor = false;
            this.ClassifyButton.Click += new System.EventHandler(this.ClassifyButton_Click);
            this.ClassifyButton.MouseEnter += new System.EventHandler(this.ClassifyButton_MouseEnter);
            this.ClassifyButton.MouseLeave += new System.EventHandler(this.ClassifyButton_MouseLeave);
            // 
            // MatterDropDown
            // 
            this.MatterDropDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.MatterDropDown.FormattingEnabled = true;
            this.MatterDropDown.Location = new System.Drawing.Point(38, 128);
            this.MatterDropDown.Name = "MatterDropDown";
            this.MatterDropDown.Size = new System.Drawing.Size(348, 22);
            this.MatterDropDown.TabIndex = 3;
            this.MatterDropDown.SelectionChangeCommitted += new System.EventHandler(this.MatterDropDown_SelectionChangeCommitted);
            this.MatterDropDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MatterDropDown_KeyPress);
            this.MatterDropDown.Validated += new System.EventHandler(this.MatterDropDown_Validated);
            // 
            // ClientDropDown
            // 
            this.ClientDropDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ClientDropDown.FormattingEnabled = true;
            this.ClientDropDown.Location = new System.Drawing.Point(38, 79);
            this.ClientDropDown.Name = "ClientDropDown";
            this.ClientDropDown.Size = new System.Drawing.Size(348, 22);
            this.ClientDropDown.TabIndex = 2;
            this.ClientDropDown.SelectedIndexChanged += new System.EventHandler(this.ClientDropDown_SelectedIndexChanged);
            this.ClientDropDown.SelectionChangeCommitted += new System.EventHandler(this.ClientDropDown_SelectionChangeCommitted);
            this.ClientDropDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ClientDropDown_KeyPress);
            this.ClientDropDown.Validated += new System.EventHandler(this.ClientDropDown_Validated);
            // 
            // lblLevelOne
            // 
            this.lblLevelOne.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblLevelOne.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblLevelOne.Location = new System.Drawing.Point(35, 3);
            this.lblLevelOne.Name = "lblLevelOne";
            this.lblLevelOne.Size = new System.Drawing.Size(114, 21);
            this.lblLevelOne.TabIndex = 7;
            this.lblLevelOne.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblLevelThree
            // 
            this.lblLevelThree.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLevelThree.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblLevelThree.Location = new System.Drawing.Point(35, 104);
            this.lblLevelThree.Name = "lblLevelThree";
            this.lblLevelThree.Size = new System.Drawing.Size(114, 21);
            this.lblLevelThree.TabIndex = 8;
            this.lblLevelThree.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblLevelTwo
            // 
            this.lblLevelTwo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLevelTwo.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblLevelTwo.Location = new System.Drawing.Point(35, 55);
            this.lblLevelTwo.Name = "lblLevelTwo";
            this.lblLevelTwo.Size = new System.Drawing.Size(114, 21);
            this.lblLevelTwo.TabIndex = 9;
            this.lblLevelTwo.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // DiscardButton
            // 
            this.DiscardButton.BackColor = System.Drawing.Color.OrangeRed;
            this.DiscardButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.DiscardButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DiscardButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DiscardButton.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.DiscardButton.Location = new System.Drawing.Point(528, 1);
            this.DiscardButton.Name = "DiscardButton";
            this.DiscardButton.Size = new System.Drawing.Size(0, 0);
            this.DiscardButton.TabIndex = 8;
            this.DiscardButton.Text = "X";
            this.DiscardButton.UseVisualStyleBackColor = false;
            this.DiscardButton.Click += new System.EventHandler(this.DiscardButton_Click);
            // 
            // UpdateClassificationButton
            // 
            this.UpdateClassificationButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.UpdateClassificationButton.Location = new System.Drawing.Point(555, -2);
            this.UpdateClassificationButton.Name = "UpdateClassificationButton";
            this.UpdateClassificationButton.Size = new System.Drawing.Size(0, 0);
            this.UpdateClassificationButton.TabIndex = 6;
            this.UpdateClassificationButton.Text = "Update Classification";
            this.UpdateClassificationButton.UseVisualStyleBackColor = true;
            this.UpdateClassificationButton.Visible = false;
            this.UpdateClassificationButton.Click += new System.EventHandler(this.UpdateClassificationButton_Click);
            // 
            // btnReset
            // 
            this.btnReset.BackColor = System.Drawing.Color.FromArgb(43, 87, 154);
            this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReset.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReset.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnReset.Location = new System.Drawing.Point(215, 168);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(75, 32);
            this.btnReset.TabIndex = 5;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = false;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            this.btnReset.MouseEnter += new System.EventHandler(this.btnReset_MouseEnter);
            this.btnReset.MouseLeave += new System.EventHandler(this.btnReset_MouseLeave);
            // 
            // SyncButton
            // 
            this.SyncButton.BackColor = System.Drawing.Color.FromArgb(43, 87, 154);
            this.SyncButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SyncButton.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.SyncButton.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.SyncButton.Location = new System.Drawing.Point(134, 204);
            this.SyncButton.Name = "SyncButton";
            this.SyncButton.Size = new System.Drawing.Size(156, 23);
            this.SyncButton.TabIndex = 7;
            this.SyncButton.Text = "Re-Sync";
            this.SyncButton.UseVisualStyleBackColor = false;
            this.SyncButton.Click += new System.EventHandler(this.SyncButton_Click);
            this.SyncButton.MouseEnter += new System.EventHandler(this.SyncButton_MouseEnter);
            this.SyncButton.MouseLeave += new System.EventHandler(this.SyncButton_MouseLeave);
            // 
            // ClassificationEditor
            // 
            this.AcceptButton = this.ClassifyButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(210)))), ((int)(((byte)(210)))));
            this.CancelButton = this.DiscardButton;
            this.ClientSize = new System.Drawing.Size(424, 232);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.UpdateClassificationButton);
            this.Controls.Add(this.DiscardButton);
            this.Controls.Add(this.lblLevelTwo);
            this.Controls.Add(this.lblLevelThree);
            this.Controls.Add(this.lblLevelOne);
            this.Controls.Add(this.SyncButton);
            this.Controls.Add(this.ClientDropDown);
            this.Controls.Add(this.MatterDropDown);
            this.Controls.Add(this.ClassifyButton);
            this.Controls.Add(this.GroupDropDown);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClassificationEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Classification Editor";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
