/*
 * Shows a dialog for picking a three-level classification (group, client, matter) from a locally
 * cached hierarchy, and returns the chosen matter id as a new XMLValue with DialogResult.OK.
 * OnLoad reads the cached data on a worker thread and fills all three dropdowns. If an existing
 * classification has a terminal node id, it then selects that matter along with its parent client
 * and group. Every dropdown commit, Validated event, Reset and Re-Sync goes through
 * UpdateClassificationDropdown, which narrows the lists below the changed level and back-fills the
 * ones above it. Each combo's Tag holds the last value it acted on, so repeated commits are
 * skipped. View mode locks the dropdowns until Update Classification is pressed.
 */
using Bugsnag;
using SyriZo.Helper;
using SyriZo.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SyriZo
{
    public class ClassificationEditorWTS : ClassificationEditorBase
    {
        /// <summary>
        /// Cached hierarchy: each L1 is a group holding L2s (clients), and each client holds L3s
        /// (matters). It stays null until OnLoad's read completes, and UpdateClassificationDropdown
        /// returns false while it is null. A sync replaces it.
        /// </summary>
        List<L1> dto;
        /// <summary>
        /// True only when the caller asked for view mode and passed a non-null classification;
        /// OnLoad applies it after the data is shown.
        /// </summary>
        bool isView;
        /// <summary>
        /// Set by GetLabelText before the controls exist. They are used for the label captions and
        /// as the placeholder text that ResetDropdown puts in each combo.
        /// </summary>
        private string levelOneText;
        private string levelTwoText;
        private string levelThreeText;
        private System.ComponentModel.IContainer components;
        private ComboBox GroupDropDown;
        private Button ClassifyButton;
        private ComboBox MatterDropDown;
        private ComboBox ClientDropDown;
        private Button SyncButton;
        private Label lblLevelOne;
        private Label lblLevelThree;
        private Label lblLevelTwo;
        private Button DiscardButton;
        private Button UpdateClassificationButton;
        private Button btnReset;
        private ProgressBar progressBar1;

        public override void GetLabelText()
        {
            // The "Prefix/" part matches the group items, which display PrefixName followed by
            // GroupName.
            levelOneText = "Prefix/" + dataServiceObj.GetTerminology("L1");
            levelTwoText = dataServiceObj.GetTerminology("L2");
            levelThreeText = dataServiceObj.GetTerminology("L3");
        }

        /// <summary>
        /// Field initializers run before any constructor body, so this service is ready when the
        /// constructors call GetLabelText.
        /// </summary>
        private IDataService dataServiceObj = DataServiceHelper.GetDataService();

        /// <summary>
        /// Only wires up controls and stores the input; no data is read until OnLoad.
        /// Suggest-append autocomplete is always enabled for all three combos here.
        /// </summary>
        public ClassificationEditorWTS(XMLValue classificationValue, bool isView = false)
        {
            // Terminology must be fetched and InitializeComponent must create the labels before
            // the captions below can be set.
            this.GetLabelText();
            this.InitializeComponent();
            this.lblLevelOne.Text = levelOneText + ":";
            this.lblLevelTwo.Text = levelTwoText + ":";
            this.lblLevelThree.Text = levelThreeText + ":";
            this.GroupDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.GroupDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.ClientDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.ClientDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.MatterDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.MatterDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.ClassificationXMLOB = classificationValue;
            // A null classification forces edit mode, since there would be nothing to view.
            this.isView = isView && classificationValue != null;
        }

        /// <summary>
        /// Same as the other constructor, except that autocomplete is turned on only when
        /// enableSearch is true; otherwise the combos keep their designer settings.
        /// </summary>
        public ClassificationEditorWTS(XMLValue classificationValue, bool enableSearch, bool isView = false)
        {
            this.GetLabelText();
            this.InitializeComponent();
            this.lblLevelOne.Text = levelOneText + ":";
            this.lblLevelTwo.Text = levelTwoText + ":";
            this.lblLevelThree.Text = levelThreeText + ":";
            if (enableSearch)
            {
                this.GroupDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                this.GroupDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
                this.ClientDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                this.ClientDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
                this.MatterDropDown.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                this.MatterDropDown.AutoCompleteSource = AutoCompleteSource.ListItems;
            }
            this.ClassificationXMLOB = classificationValue;
            this.isView = isView && classificationValue != null;
        }

        /// <summary>
        /// Passing true disables the three dropdowns, hides Classify and Re-Sync, and shows Update
        /// Classification; passing false reverses this. Discard is visible in both modes.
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

        /// <summary>
        /// Shows a marquee bar for the whole load and hides it only after every await below has
        /// finished.
        /// </summary>
        protected override async void OnLoad(EventArgs e)
        {
            progressBar1.Visible = true;
            progressBar1.Style = ProgressBarStyle.Marquee;
            progressBar1.MarqueeAnimationSpeed = 50;
            progressBar1.Dock = DockStyle.Bottom;
            // The read runs off the UI thread. The await resumes on the UI thread, so the control
            // updates that follow are made from the UI thread.
            this.dto = await Task.Run(() => DataServiceHelper.GetDataService().LocalGCMTSData());
            // With no arguments this is a full reset: each combo gets its placeholder plus every
            // group, client or matter. The call below then either selects a saved matter or
            // repeats the full fill.
            await UpdateClassificationDropdown();
            if (ClassificationXMLOB?.TerminalNodeId != null)
            {
                // The Matter path with a real value keeps the full lists and searches dto for the
                // owning group and client. Example: matter 42 under client 7 in group 3 leaves
                // Tags 3, 7 and 42, and all three combos show those items.
                await UpdateClassificationDropdown(TORRIDORType.Matter, (int)ClassificationXMLOB.TerminalNodeId);
            }
            else
            {
                await UpdateClassificationDropdown();
            }
            // Applied after the lists are filled, so view mode shows the loaded classification in
            // disabled controls.
            UpdateControlsVisibility(this.isView);
            base.OnLoad(e);
            this.BringToFront();
            this.Activate();
            this.Focus();
            progressBar1.Visible = false;
        }

        private void ClassifyButton_Click(object sender, EventArgs e)
        {
            // A missing selection maps to -1, and placeholders also carry Value -1, so a
            // placeholder counts as "not selected".
            var groupSelected = (GroupDropDown.SelectedItem as ComboboxItem)?.Value ?? -1;
            var clientSelected = (ClientDropDown.SelectedItem as ComboboxItem)?.Value ?? -1;
            var matterSelected = (MatterDropDown.SelectedItem as ComboboxItem)?.Value ?? -1;

            if (groupSelected == -1 || clientSelected == -1 || matterSelected == -1)
            {
                Constants.ToastNotification("Please select all 3 classification.", 3000);
                return;
            }

            // Only the matter id is kept. On the next open, group and client are recovered from
            // dto through the Matter path in OnLoad.
            ClassificationXMLOB = new XMLValue(matterSelected);
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }

        private async void SyncButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing is fetched when the connectivity check fails. Because the early return
                // is inside the try, the finally block still re-enables both buttons.
                if (await Constants.IsInternetConnectionAvailable(""))
                {
                    SyncButton.Enabled = false;
                    btnReset.Enabled = false;
                    // With sync true and no change type, the data is refreshed first and then all
                    // three lists are fully reset, which drops the current selection.
                    await UpdateClassificationDropdown(null, -1, true);
                }
                else
                {
                    Constants.ToastNotification("Unable to connect with velveza services.", 3000);
                    return;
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
        /// Works in three modes. With value != -1, the combo for changeType was set to that id (a
        /// user pick or a saved matter). With value -1 and a changeType, that combo's placeholder
        /// was committed and the lists widen again. With both absent, everything is reset. Returns
        /// false when dto is null or when anything throws; otherwise returns true.
        /// </summary>
        public override async Task<bool> UpdateClassificationDropdown(TORRIDORType? changeType = null, int value = -1, bool sync = false)
        {
            try
            {
                if (sync)
                {
                    progressBar1.Visible = true;
                    progressBar1.Style = ProgressBarStyle.Marquee;
                    progressBar1.MarqueeAnimationSpeed = 50;
                    progressBar1.Dock = DockStyle.Bottom;
                    try
                    {
                        // The whole form is disabled during the fetch. The finally re-enables it
                        // and hides the bar even if the fetch throws, and the exception then
                        // reaches the outer catch.
                        this.Enabled = false;
                        await Task.Run(() => dataServiceObj.GCMTSModifiedAfter());
                        dto = dataServiceObj.LocalGCMTSData();
                    }
                    finally
                    {
                        progressBar1.Visible = false;
                        this.Enabled = true;
                    }
                }

                if (dto == null)
                    return false;

                // Set the already selected values
                var groupSelected = (GroupDropDown.SelectedItem as ComboboxItem)?.Value;
                // These are nullable: null when a combo has no selected item, and -1 when its
                // placeholder is selected.
                var clientSelected = (ClientDropDown.SelectedItem as ComboboxItem)?.Value;
                var matterSelected = (MatterDropDown.SelectedItem as ComboboxItem)?.Value;

                // Set the mouse-selected value based on the range
                if (value != -1)
                {
                    switch (changeType)
                    {
                        // Client and matter lists are both rebuilt for the chosen group only.
                        // Example: group 3 with client 7 (matters 40, 41) and client 8 (matter 50)
                        // gives clients placeholder, 7, 8 and matters placeholder, 40, 41, 50.
                        case TORRIDORType.Group:
                            groupSelected = value;
                            ResetDropdown(ClientDropDown, levelTwoText);
                            ResetDropdown(MatterDropDown, levelThreeText);
                            clientSelected = -1;
                            matterSelected = -1;
                            // First throws if no group has this id; the catch below turns that
                            // into a false return.
                            ClientDropDown.Items.AddRange(dto.First(l1 => l1.GroupId == groupSelected).L2s.Select(l2 => CreateComboboxItem(l2.ClientName, l2.ClientId)).ToArray());
                            MatterDropDown.Items.AddRange(dto.First(l1 => l1.GroupId == groupSelected).L2s.SelectMany(l2 => l2.L3s, (l2, l3) => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                            break;

                        case TORRIDORType.Client:
                            clientSelected = value;
                            ResetDropdown(MatterDropDown, levelThreeText);
                            // The group list is left as it is. The parent group is found by
                            // searching every group for this client, and only the matter list is
                            // narrowed to the client's own matters.
                            groupSelected = dto.First(l1 => l1.L2s.Any(l2 => l2.ClientId == clientSelected)).GroupId;
                            matterSelected = -1;
                            MatterDropDown.Items.AddRange(dto.First(l1 => l1.GroupId == groupSelected).L2s.First(l2 => l2.ClientId == clientSelected).L3s.Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                            break;

                        case TORRIDORType.Matter:
                            matterSelected = value;
                            // Neither list is rebuilt; only the parents are looked up. First
                            // returns the earliest match in dto order, so if a matter id appeared
                            // under two clients, the first one found would be selected.
                            groupSelected = dto.First(l1 => l1.L2s.Any(l2 => l2.L3s.Any(l3 => l3.MatterId == matterSelected))).GroupId;
                            clientSelected = dto.First(l1 => l1.GroupId == groupSelected).L2s.First(l2 => l2.L3s.Any(l3 => l3.MatterId == matterSelected)).ClientId;

                            break;
                    }
                }
                else
                {
                    // If none / change other dropdown programmatically
                    if (changeType != null)
                    {
                        // Reached when a placeholder is committed. Its Value is -1, and
                        // UpdateClassification passes that on unless the combo's Tag already
                        // parses to -1.
                        switch (changeType)
                        {
                            // Returning the group to its placeholder widens the client and matter
                            // lists back to every entry across all groups.
                            case TORRIDORType.Group:
                                ResetDropdown(ClientDropDown, levelTwoText);
                                ResetDropdown(MatterDropDown, levelThreeText);

                                clientSelected = -1;
                                matterSelected = -1;

                                ClientDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s, (l1, l2) => CreateComboboxItem(l2.ClientName, l2.ClientId)).ToArray());
                                MatterDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s).SelectMany(l2 => l2.L3s, (l2, l3) => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                                break;

                            case TORRIDORType.Client:
                                // The matter list widens to the selected group's matters. With no
                                // group chosen, the client list is also rebuilt with every client,
                                // and the matter list with every matter.
                                ResetDropdown(MatterDropDown, levelThreeText);
                                if (groupSelected != -1)
                                {
                                    MatterDropDown.Items.AddRange(
                                        dto
                                        .First(l1 => l1.GroupId == groupSelected)
                                        .L2s.SelectMany(l2 => l2.L3s, (l2, l3) => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                                }
                                else
                                {
                                    ResetDropdown(ClientDropDown, levelTwoText);
                                    ClientDropDown.Items.AddRange(dto.SelectMany(l1 => l1.L2s, (l1, l2) => CreateComboboxItem(l2.ClientName, l2.ClientId)).ToArray());
                                    MatterDropDown.Items.AddRange(
                                        dto
                                        .SelectMany(l1 => l1.L2s)
                                        .SelectMany(l2 => l2.L3s, (l2, l3) => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                                }
                                matterSelected = -1;
                                break;

                            case TORRIDORType.Matter:
                                // The matter list is rebuilt from the narrowest choice made above
                                // it: the client if one is set, otherwise the group, otherwise
                                // everything.
                                if (groupSelected != -1)
                                {
                                    ResetDropdown(MatterDropDown, levelThreeText);
                                    if (clientSelected != -1)
                                    {
                                        MatterDropDown.Items.AddRange(
                                            dto
                                                .First(l1 => l1.GroupId == groupSelected)
                                                .L2s.First(l2 => l2.ClientId == clientSelected)
                                                .L3s.Select(l3 => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                                    }
                                    else
                                    {
                                        MatterDropDown.Items.AddRange(
                                            dto
                                                .First(l1 => l1.GroupId == groupSelected)
                                                .L2s.SelectMany(l2 => l2.L3s, (l2, l3) => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                                    }
                                }
                                else
                                {
                                    ResetDropdown(MatterDropDown, levelThreeText);
                                    MatterDropDown.Items.AddRange(
                                        dto
                                            .SelectMany(l1 => l1.L2s)
                                            .SelectMany(l2 => l2.L3s, (l2, l3) => CreateComboboxItem(l3.MatterName, l3.MatterId)).ToArray());
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Full reset: all three combos return to their placeholders and then
                        // receive every group, client and matter in dto order.
                        ResetDropdown(GroupDropDown, levelOneText);
                        ResetDropdown(ClientDropDown, levelTwoText);
                        ResetDropdown(MatterDropDown, levelThreeText);

                        groupSelected = -1;
                        clientSelected = -1;
                        matterSelected = -1;

                        // Add all items in the dropdowns
                        GroupDropDown.Items.AddRange(
                            dto
                                .Select(l1 =>
                                    CreateComboboxItem((l1.PrefixName ?? "") + l1.GroupName, l1.GroupId))
                                .ToArray());
                        // A count of 2 means the placeholder plus exactly one entry, so that
                        // single entry is selected automatically and recorded in Tag. Example:
                        // with one group, index 1 is selected and its GroupId stored.
                        if (GroupDropDown.Items.Count == 2)
                        {
                            GroupDropDown.SelectedIndex = GroupDropDown.Items.IndexOf(GroupDropDown.Items.Cast<ComboboxItem>().ElementAt(1));
                            GroupDropDown.Tag = ((ComboboxItem)GroupDropDown.SelectedItem).Value;
                        }

                        ClientDropDown.Items.AddRange(
                            dto
                                .SelectMany(l1 => l1.L2s)
                                .Select(
                                    l2 =>
                                        CreateComboboxItem(l2.ClientName, l2.ClientId))
                                .ToArray());
                        if (ClientDropDown.Items.Count == 2)
                        {
                            ClientDropDown.SelectedIndex = ClientDropDown.Items.IndexOf(ClientDropDown.Items.Cast<ComboboxItem>().ElementAt(1));
                            ClientDropDown.Tag = ((ComboboxItem)ClientDropDown.SelectedItem).Value;
                        }
                        MatterDropDown.Items.AddRange(
                            dto
                                .SelectMany(l1 => l1.L2s)
                                .SelectMany(l2 => l2.L3s)
                                .Select(
                                    l3 =>
                                        CreateComboboxItem(l3.MatterName, l3.MatterId))
                                .ToArray());
                        if (MatterDropDown.Items.Count == 2)
                        {
                            MatterDropDown.SelectedIndex = MatterDropDown.Items.IndexOf(MatterDropDown.Items.Cast<ComboboxItem>().ElementAt(1));
                            MatterDropDown.Tag = ((ComboboxItem)MatterDropDown.SelectedItem).Value;
                        }
                    }
                }

                // Stores the committed values in the Tags and selects each combo's item by
                // matching Value. These are programmatic changes, so they do not raise
                // SelectionChangeCommitted again. With no changeType none of these branches runs,
                // and the full-reset state stays as built.
                if (changeType == TORRIDORType.Group)
                {
                    GroupDropDown.Tag = value;
                    ClientDropDown.Tag = clientSelected;
                    MatterDropDown.Tag = matterSelected;
                    GroupDropDown.SelectedIndex = GroupDropDown.Items.IndexOf(GroupDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == value));
                    //Client
                    ClientDropDown.SelectedIndex = ClientDropDown.Items.IndexOf(ClientDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == clientSelected));
                    //Matter
                    MatterDropDown.SelectedIndex = MatterDropDown.Items.IndexOf(MatterDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == matterSelected));
                }
                else if (changeType == TORRIDORType.Client)
                {
                    GroupDropDown.Tag = groupSelected;
                    ClientDropDown.Tag = value;
                    MatterDropDown.Tag = matterSelected;
                    GroupDropDown.SelectedIndex = GroupDropDown.Items.IndexOf(GroupDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == groupSelected));
                    //Client
                    ClientDropDown.SelectedIndex = ClientDropDown.Items.IndexOf(ClientDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == value));
                    //Matter
                    MatterDropDown.SelectedIndex = MatterDropDown.Items.IndexOf(MatterDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == matterSelected));
                }
                else if (changeType == TORRIDORType.Matter)
                {
                    GroupDropDown.Tag = groupSelected;
                    ClientDropDown.Tag = clientSelected;
                    MatterDropDown.Tag = value;
                    GroupDropDown.SelectedIndex = GroupDropDown.Items.IndexOf(GroupDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == groupSelected));
                    //Client
                    ClientDropDown.SelectedIndex = ClientDropDown.Items.IndexOf(ClientDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == clientSelected));
                    //Matter
                    MatterDropDown.SelectedIndex = MatterDropDown.Items.IndexOf(MatterDropDown.Items.Cast<ComboboxItem>().FirstOrDefault(x => x.Value == value));
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception message is compared with the enum names "Unauthorized" and
                // "Forbidden"; on a match, the authentication dialog is shown modally before
                // reporting.
                if (ex.Message.Equals(HttpStatusCode.Unauthorized.ToString()) || ex.Message.Equals(HttpStatusCode.Forbidden.ToString()))
                {
                    AuthenticationDialog.Instance.ShowDialog();
                }
                // Every failure is sent to Bugsnag with the exception's "LogMsg" data entry as
                // metadata and also logged. The method then returns false instead of rethrowing.
                var meta = new Metadata();
                meta.AddToTab("LogMsg", ex.Data?["LogMsg"]);
                await BugsnagHelper.NotifyAsync(ex, meta);
                Log.Error(ex, "ClassificationEditor Dialog : SyncButton_Click");
                return false;
            }
        }

        private void ResetDropdown(ComboBox c, string placeHolder)
        {
            // Tag becomes "", so UpdateClassification parses it to 0, and the next real pick on
            // this combo is never mistaken for a repeat.
            c.Tag = "";
            c.Items.Clear();
            // The placeholder always sits at index 0 with Value -1, and ClassifyButton_Click and
            // the Validated handlers rely on that.
            c.Items.Insert(0, new ComboboxItem
            {
                Text = $"Select {placeHolder}...",
                Value = -1
            });
            c.SelectedIndex = 0;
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
        /// SelectionChangeCommitted is raised only for user commits, not for the SelectedIndex
        /// changes made inside UpdateClassificationDropdown, so rebuilding the lists does not call
        /// back into this handler.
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

        private void DiscardButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Skips the rebuild when the committed item's Value equals the value stored in the combo's
        /// Tag. Example: with Tag "7", picking 7 again does nothing, while picking 8 rebuilds the
        /// lists. An empty Tag parses to 0.
        /// </summary>
        private async void UpdateClassification(object sender, TORRIDORType type)
        {
            var cb = sender as ComboBox;
            var item = cb.SelectedItem as ComboboxItem;
            if (item != null)
            {
                switch (type)
                {
                    case TORRIDORType.Group:
                        int groupValue = 0;
                        int.TryParse(GroupDropDown.Tag?.ToString(), out groupValue);
                        if (groupValue == item.Value)
                            return;
                        break;

                    case TORRIDORType.Client:
                        int clientValue = 0;
                        int.TryParse(ClientDropDown.Tag?.ToString(), out clientValue);
                        if (clientValue == item.Value)
                            return;
                        break;

                    case TORRIDORType.Matter:
                        int matterValue = 0;
                        int.TryParse(MatterDropDown.Tag?.ToString(), out matterValue);
                        if (matterValue == item.Value)
                            return;
                        break;
                }

                await UpdateClassificationDropdown(type, item.Value);
            }
        }

        /// <summary>
        /// Runs when focus leaves the combo. Text typed without matching an item leaves
        /// SelectedIndex at -1, so the combo snaps back to the placeholder without touching the
        /// Tags. A real item is treated as a commit, and the Tag check prevents a duplicate
        /// rebuild.
        /// </summary>
        private void MatterDropDown_Validated(object sender, EventArgs e)
        {
            if (MatterDropDown.Items.Count == 0)
                return;
            var cb = sender as ComboBox;
            if (cb.SelectedIndex == -1 || cb.SelectedIndex == 0)
            {
                cb.SelectedIndex = 0;
                return;
            }
            else
            {
                if (cb.SelectedIndex == 0)
                    return;
                else
                    MatterDropDown_SelectionChangeCommitted(sender, e);
            }
        }

        /// <summary>
        /// Same rules as the matter handler, applied to the client combo.
        /// </summary>
        private void ClientDropDown_Validated(object sender, EventArgs e)
        {
            if (ClientDropDown.Items.Count == 0)
                return;
            var cb = sender as ComboBox;
            if (cb.SelectedIndex == -1 || cb.SelectedIndex == 0)
            {
                cb.SelectedIndex = 0;
                return;
            }
            else
            {
                if (cb.SelectedIndex == 0)
                    return;
                else
                    ClientDropDown_SelectionChangeCommitted(sender, e);
            }
        }

        /// <summary>
        /// Same rules as the matter handler, applied to the group combo.
        /// </summary>
        private void GroupDropDown_Validated(object sender, EventArgs e)
        {
            if (GroupDropDown.Items.Count == 0)
                return;
            var cb = sender as ComboBox;
            if (cb.SelectedIndex == -1 || cb.SelectedIndex == 0)
            {
                cb.SelectedIndex = 0;
                return;
            }
            else
            {
                if (cb.SelectedIndex == 0)
                    return;
                else
                    GroupDropDown_SelectionChangeCommitted(sender, e);
            }
        }

        /// <summary>
        /// Leaves view mode by enabling the dropdowns and showing Classify and Re-Sync again.
        /// </summary>
        private void UpdateClassificationButton_Click(object sender, EventArgs e)
        {
            UpdateControlsVisibility(false);
        }

        /// <summary>
        /// The ComboBox displays ToString, so Text is both what the user sees and what autocomplete
        /// matches against. Value -1 is reserved for placeholders.
        /// </summary>
        public class ComboboxItem
        {
            public string Text { get; set; }
            public int Value { get; set; }
            public override string ToString() => Text;
        }

        /// <summary>
        /// Closes the open list on each keystroke in the matter combo.
        /// </summary>
        private void MatterDropDown_KeyPress(object sender, KeyPressEventArgs e)
        {
            MatterDropDown.DroppedDown = false;
        }

        /// <summary>
        /// SelectedIndexChanged also fires for programmatic selection, so the list is closed after
        /// rebuilds as well as after user picks.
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

        private void ClassifyButton_MouseEnter(object sender, EventArgs e)
        {
            // Darker shade while hovered; MouseLeave restores the designer's color. The same pair
            // is used for Reset and Re-Sync.
            this.ClassifyButton.BackColor = System.Drawing.Color.FromArgb(0, 32, 80);
        }

        private void ClassifyButton_MouseLeave(object sender, EventArgs e)
        {
            this.ClassifyButton.BackColor = System.Drawing.Color.FromArgb(43, 87, 154);
        }

        private void btnReset_MouseEnter(object sender, EventArgs e)
        {
            this.btnReset.BackColor = System.Drawing.Color.FromArgb(0, 32, 80);
        }

        private void btnReset_MouseLeave(object sender, EventArgs e)
        {
            this.btnReset.BackColor = System.Drawing.Color.FromArgb(43, 87, 154);
        }

        private void SyncButton_MouseEnter(object sender, EventArgs e)
        {
            this.SyncButton.BackColor = System.Drawing.Color.FromArgb(0, 32, 80);
        }

        private void SyncButton_MouseLeave(object sender, EventArgs e)
        {
            this.SyncButton.BackColor = System.Drawing.Color.FromArgb(43, 87, 154);
        }

        /// <summary>
        /// Clicking empty form space moves focus to Classify, so a dropdown that had focus loses it
        /// and runs its Validated handler.
        /// </summary>
        private void ClassificationEditorWTS_Click(object sender, EventArgs e)
        {
            ClassifyButton.Focus();
        }

        private void GroupDropDown_KeyPress(object sender, KeyPressEventArgs e)
        {
            GroupDropDown.DroppedDown = false;
        }

        /// <summary>
        /// Performs a full reset from the cached data without contacting the service. Both buttons
        /// are re-enabled in finally.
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

        /// <summary>
        /// Standard designer disposal of the components container before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. AcceptButton makes Enter run Classify, and CancelButton makes Escape
        /// act as Discard. Label captions are not set here; the constructors set them afterward.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClassificationEditorWTS));
            this.GroupDropDown = new ComboBox();
            this.ClassifyButton = new Button();
            this.MatterDropDown = new ComboBox();
            this.ClientDropDown = new ComboBox();
            this.lblLevelOne = new Label();
            this.lblLevelThree = new Label();
            this.lblLevelTwo = new Label();
            this.DiscardButton = new Button();
            this.UpdateClassificationButton = new Button();
            this.btnReset = new Button();
            this.SyncButton = new Button();
            this.progressBar1 = new ProgressBar();
            this.SuspendLayout();
            // 
            // GroupDropDown
            // 
            this.GroupDropDown.FlatStyle = FlatStyle.Flat;
            this.GroupDropDown.FormattingEnabled = true;
            this.GroupDropDown.Location = new System.Drawing.Point(38, 30);
            this.GroupDropDown.Name = "GroupDropDown";
            this.GroupDropDown.Size = new System.Drawing.Size(348, 22);
            this.GroupDropDown.TabIndex = 1;
            this.GroupDropDown.SelectedIndexChanged += new EventHandler(this.GroupDropDown_SelectedIndexChanged);
            this.GroupDropDown.SelectionChangeCommitted += new EventHandler(this.GroupDropDown_SelectionChangeCommitted);
            this.GroupDropDown.KeyPress += new KeyPressEventHandler(this.GroupDropDown_KeyPress);
            this.GroupDropDown.Validated += new EventHandler(this.GroupDropDown_Validated);
            // 
            // ClassifyButton
            // 
            this.ClassifyButton.BackColor = System.Drawing.Color.FromArgb(43, 87, 154);
            this.ClassifyButton.FlatStyle = FlatStyle.Flat;
            this.ClassifyButton.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClassifyButton.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClassifyButton.Location = new System.Drawing.Point(134, 162);
            this.ClassifyButton.Name = "ClassifyButton";
            this.ClassifyButton.Size = new System.Drawing.Size(75, 32);
            this.ClassifyButton.TabIndex = 4;
            this.ClassifyButton.Text = "Classify";
            this.ClassifyButton.UseVisualStyleBackColor = false;
            this.ClassifyButton.Click += new EventHandler(this.ClassifyButton_Click);
            this.ClassifyButton.MouseEnter += new EventHandler(this.ClassifyButton_MouseEnter);
            this.ClassifyButton.MouseLeave += new EventHandler(this.ClassifyButton_MouseLeave);
            // 
            // MatterDropDown
            // 
            this.MatterDropDown.FlatStyle = FlatStyle.Flat;
            this.MatterDropDown.FormattingEnabled = true;
            this.MatterDropDown.Location = new System.Drawing.Point(38, 128);
            this.MatterDropDown.Name = "MatterDropDown";
            this.MatterDropDown.Size = new System.Drawing.Size(348, 22);
            this.MatterDropDown.TabIndex = 3;
            this.MatterDropDown.SelectionChangeCommitted += new EventHandler(this.MatterDropDown_SelectionChangeCommitted);
            this.MatterDropDown.KeyPress += new KeyPressEventHandler(this.MatterDropDown_KeyPress);
            this.MatterDropDown.Validated += new EventHandler(this.MatterDropDown_Validated);
            // 
            // ClientDropDown
            // 
            this.ClientDropDown.FlatStyle = FlatStyle.Flat;
            this.ClientDropDown.FormattingEnabled = true;
            this.ClientDropDown.Location = new System.Drawing.Point(38, 79);
            this.ClientDropDown.Name = "ClientDropDown";
            this.ClientDropDown.Size = new System.Drawing.Size(348, 22);
            this.ClientDropDown.TabIndex = 2;
            this.ClientDropDown.SelectedIndexChanged += new EventHandler(this.ClientDropDown_SelectedIndexChanged);
            this.ClientDropDown.SelectionChangeCommitted += new EventHandler(this.ClientDropDown_SelectionChangeCommitted);
            this.ClientDropDown.KeyPress += new KeyPressEventHandler(this.ClientDropDown_KeyPress);
            this.ClientDropDown.Validated += new EventHandler(this.ClientDropDown_Validated);
            // 
            // lblLevelOne
            // 
            this.lblLevelOne.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblLevelOne.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblLevelOne.Location = new System.Drawing.Point(35, 3);
            this.lblLevelOne.Name = "lblLevelOne";
            this.lblLevelOne.Size = new System.Drawing.Size(114, 21);
            this.lblLevelOne.TabIndex = 7;
            this.lblLevelOne.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblLevelThree
            // 
            this.lblLevelThree.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblLevelThree.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblLevelThree.Location = new System.Drawing.Point(35, 104);
            this.lblLevelThree.Name = "lblLevelThree";
            this.lblLevelThree.Size = new System.Drawing.Size(114, 21);
            this.lblLevelThree.TabIndex = 8;
            this.lblLevelThree.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblLevelTwo
            // 
            this.lblLevelTwo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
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
            this.DiscardButton.DialogResult = DialogResult.Cancel;
            this.DiscardButton.FlatStyle = FlatStyle.Flat;
            this.DiscardButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DiscardButton.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.DiscardButton.Location = new System.Drawing.Point(528, 1);
            this.DiscardButton.Name = "DiscardButton";
            this.DiscardButton.Size = new System.Drawing.Size(0, 0);
            this.DiscardButton.TabIndex = 8;
            this.DiscardButton.Text = "X";
            this.DiscardButton.UseVisualStyleBackColor = false;
            this.DiscardButton.Click += new EventHandler(this.DiscardButton_Click);
            // 
            // UpdateClassificationButton
            // 
            this.UpdateClassificationButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UpdateClassificationButton.Location = new System.Drawing.Point(555, -2);
            this.UpdateClassificationButton.Name = "UpdateClassificationButton";
            this.UpdateClassificationButton.Size = new System.Drawing.Size(0, 0);
            this.UpdateClassificationButton.TabIndex = 6;
            this.UpdateClassificationButton.Text = "Update Classification";
            this.UpdateClassificationButton.UseVisualStyleBackColor = true;
            this.UpdateClassificationButton.Visible = false;
            this.UpdateClassificationButton.Click += new EventHandler(this.UpdateClassificationButton_Click);
            // 
            // btnReset
            // 
            this.btnReset.BackColor = System.Drawing.Color.FromArgb(43, 87, 154);
            this.btnReset.FlatStyle = FlatStyle.Flat;
            this.btnReset.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReset.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnReset.Location = new System.Drawing.Point(215, 162);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(75, 32);
            this.btnReset.TabIndex = 5;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = false;
            this.btnReset.Click += new EventHandler(this.btnReset_Click);
            this.btnReset.MouseEnter += new EventHandler(this.btnReset_MouseEnter);
            this.btnReset.MouseLeave += new EventHandler(this.btnReset_MouseLeave);
            // 
            // SyncButton
            // 
            this.SyncButton.BackColor = System.Drawing.Color.FromArgb(43, 87, 154);
            this.SyncButton.FlatStyle = FlatStyle.Flat;
            this.SyncButton.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.SyncButton.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.SyncButton.Location = new System.Drawing.Point(134, 198);
            this.SyncButton.Name = "SyncButton";
            this.SyncButton.Size = new System.Drawing.Size(156, 23);
            this.SyncButton.TabIndex = 7;
            this.SyncButton.Text = "Re-Sync";
            this.SyncButton.UseVisualStyleBackColor = false;
            this.SyncButton.Click += new EventHandler(this.SyncButton_Click);
            this.SyncButton.MouseEnter += new EventHandler(this.SyncButton_MouseEnter);
            this.SyncButton.MouseLeave += new EventHandler(this.SyncButton_MouseLeave);
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 232);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(424, 10);
            this.progressBar1.Style = ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 15;
            // 
            // ClassificationEditorWTS
            // 
            this.AcceptButton = this.ClassifyButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(210, 210, 210);
            this.CancelButton = this.DiscardButton;
            this.ClientSize = new System.Drawing.Size(424, 242);
            this.Controls.Add(this.progressBar1);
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
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClassificationEditorWTS";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Classification Editor";
            this.Click += new EventHandler(this.ClassificationEditorWTS_Click);
            this.ResumeLayout(false);
        }
    }
}
