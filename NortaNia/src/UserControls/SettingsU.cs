/*
 * Builds the settings screen by stacking one row per option, each tied to a Settings property
 * through a save delegate. AddCheck and AddChoice share the running _top offset, so the order of
 * calls in the constructor is the order on screen. A row's change event runs its delegate and then
 * Settings.Default.Save.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NortaNia.Classes;
using NortaNia.Controls;
using NortaNia.Properties;

namespace NortaNia.UserControls
{
    /// <summary>
    /// Edits the settings Main reads; each change is saved at once, and a protocol change is used by
    /// the next connect.
    /// </summary>
    public class SettingsU : SubScreen
    {
        public static readonly string[] Protocols = { "OpenVPN UDP", "OpenVPN TCP", "PPTP", "L2TP" };
        public static readonly string[] Languages = { "en", "fr", "de" };

        /// <summary>
        /// Y of the next row; each Add call places its row here and moves it down 36, so the ten
        /// rows sit from 60 to 384.
        /// </summary>
        private int _top = 60;

        public SettingsU()
            : base("Settings")
        {
            AddChoice("Protocol", Protocols, Settings.Default.SelectedProt, value =>
            {
                Settings.Default.SelectedProt = value;
                // Keeps UserClient.protocole in step as lower-case text, e.g. OpenVPN TCP becomes
                // openvpn tcp.
                UserClient.protocole = value.ToLower();
            });
            AddCheck("Fall back to another protocol", Settings.Default.FallProt, value => Settings.Default.FallProt = value);
            AddChoice("Fallback protocol", Protocols, Settings.Default.SelectedFallProt, value => Settings.Default.SelectedFallProt = value);
            AddCheck("Kill switch", Settings.Default.killSwitchBox, value => Settings.Default.killSwitchBox = value);
            AddCheck("Reconnect automatically", Settings.Default.ReConAuto, value => Settings.Default.ReConAuto = value);
            AddCheck("Block DNS leaks", Settings.Default.DnsLeaks, value => Settings.Default.DnsLeaks = value);
            AddCheck("Random local port", Settings.Default.RandPort, value => Settings.Default.RandPort = value);
            AddCheck("Connect when the program starts", Settings.Default.AutoConOnAppStart, value => Settings.Default.AutoConOnAppStart = value);
            AddCheck("Remember the selected location", Settings.Default.RememSelectedLoc, value => Settings.Default.RememSelectedLoc = value);
            AddChoice("Language (after a restart)", Languages, Settings.Default.Language, value => Settings.Default.Language = value);
        }

        private void AddCheck(string text, bool value, Action<bool> save)
        {
            var check = new MetroCheckBox
            {
                Name = text, Text = text, Checked = value, Location = new Point(20, _top), Size = new Size(336, 30),
                UseCustomBackColor = true, UseCustomForeColor = true, BackColor = BackColor, ForeColor = Color.Black
            };
            // Attached after Checked is set, so filling in the stored value saves nothing.
            check.CheckedChanged += (s, e) =>
            {
                save(check.Checked);
                Settings.Default.Save();
            };
            Controls.Add(check);
            _top += 36;
        }

        private void AddChoice(string text, string[] values, string value, Action<string> save)
        {
            Controls.Add(new Label { Text = text, Location = new Point(20, _top + 4), Size = new Size(170, 24) });
            var choice = new ComboBox { Name = text, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(196, _top), Size = new Size(160, 24) };
            choice.Items.AddRange(values);
            // Set before the handler is attached, so the first selection saves nothing; a stored
            // value that is not in values leaves the list with no selection.
            choice.SelectedItem = value;
            choice.SelectedIndexChanged += (s, e) =>
            {
                // The cast holds because Items contains only the strings from values, and
                // DropDownList allows no typed text.
                save((string)choice.SelectedItem);
                Settings.Default.Save();
            };
            Controls.Add(choice);
            _top += 36;
        }
    }
}
