// Replacement of the maker's framework (CALLAZA.Base): the add-on's menu entries in the host, read from
// Menu/<name>_<lng>.txt (level;type;item;txt;info;img;beforeitem;modul;submodul;demo), and the click hooks.
using System;
using System.Collections;
using System.IO;
using System.Text;
using SAPbouiCOM;

namespace CALLAZA.Base.Menu
{
    using CALLAZA_AddOn = CALLAZA.Base.AddOn.CALLAZA_AddOn;
    using Application = SAPbouiCOM.Application;

    public class CALLAZA_Menu
    {
        private class Entry { public int Level; public string Type, UID, Text, Info, Img, Before, Demo, Parent; }

        private readonly ArrayList callaza_i_alEntries = new ArrayList();   // all entries of the definition, in order
        private readonly ArrayList callaza_i_alAdded = new ArrayList();     // UIDs added to the host, in order
        private bool callaza_i_bExtended;

        public CALLAZA_Menu(CALLAZA_AddOn addOn, string sMenuName)
        {
            CALLAZA_p_AddOn = addOn;
            CALLAZA_p_MenuName = sMenuName;
            CALLAZA_m_ReadDefinition();
        }

        protected CALLAZA_AddOn CALLAZA_p_AddOn { get; private set; }
        protected string CALLAZA_p_MenuName { get; private set; }

        // A chosen entry of this menu (before and after the host's own handling).
        protected virtual void CALLAZA_m_MENU_CLICK_BeforeActionTRUE(ref MenuEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_MENU_CLICK_BeforeActionFALSE(ref MenuEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }

        public void CALLAZA_m_LoadCallazaMenu()
        {
            CALLAZA_m_ReadDefinition();
            CALLAZA_m_RemoveAll();
            CALLAZA_m_AddEntries();
        }

        public void CALLAZA_m_LoadCallazaExtendedMenu()
        {
            callaza_i_bExtended = true;
            CALLAZA_m_AddEntries();
        }

        public void CALLAZA_m_UnLoadCallazaExtendedMenu()
        {
            callaza_i_bExtended = false;
            Menus menus = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Menus;
            foreach (Entry e in callaza_i_alEntries)
                if (CALLAZA_m_IsExtended(e) && menus.Exists(e.UID)) menus.RemoveEx(e.UID);
            CALLAZA_m_Prune();
        }

        internal void CALLAZA_m_RemoveAll()
        {
            Menus menus = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Menus;
            for (int i = callaza_i_alAdded.Count - 1; i >= 0; i--)
                if (menus.Exists((string)callaza_i_alAdded[i])) menus.RemoveEx((string)callaza_i_alAdded[i]);
            callaza_i_alAdded.Clear();
        }

        internal bool CALLAZA_m_Contains(string sMenuUID) { return callaza_i_alAdded.Contains(sMenuUID); }

        internal void CALLAZA_m_HandleMenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            if (pVal.BeforeAction) CALLAZA_m_MENU_CLICK_BeforeActionTRUE(ref pVal, out BubbleEvent);
            else CALLAZA_m_MENU_CLICK_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        private static bool CALLAZA_m_IsExtended(Entry e) { return e.Info == "E" || e.Info == "X"; }

        private void CALLAZA_m_ReadDefinition()
        {
            string sDir = CALLAZA_p_AddOn.CALLAZA_p_MenuDirectoryPath;
            string sFile = sDir + CALLAZA_p_MenuName + "_" + CALLAZA_Lang.CALLAZA_p_MessagesLng + ".txt";
            if (!File.Exists(sFile)) sFile = sDir + CALLAZA_p_MenuName + "_SK.txt";
            callaza_i_alEntries.Clear();
            if (!File.Exists(sFile)) return;
            Entry[] last = new Entry[32];
            foreach (string sLine in File.ReadAllLines(sFile, Encoding.UTF8))
            {
                if (sLine.Trim() == "" || sLine.TrimStart().StartsWith("#")) continue;
                string[] f = sLine.Split(';');
                if (f.Length < 10) continue;
                Entry e = new Entry { Level = int.Parse(f[0].Trim()), Type = f[1].Trim().ToUpper(), UID = f[2].Trim(), Text = f[3].Trim(),
                    Info = f[4].Trim().ToUpper(), Img = f[5].Trim(), Before = f[6].Trim(), Demo = f[9].Trim().ToUpper() };
                if (e.Level < 0 || e.Level >= last.Length) continue;
                e.Parent = e.Level == 0 ? "43520" : (last[e.Level - 1] != null ? last[e.Level - 1].UID : null);
                last[e.Level] = e;
                callaza_i_alEntries.Add(e);
            }
        }

        // Adds the entries allowed now (extended only when loaded, U by write access, L/X in demo mode only if demo=Y).
        private void CALLAZA_m_AddEntries()
        {
            Application app = CALLAZA_p_AddOn.CALLAZA_p_SboApplication;
            bool bWrite = CALLAZA_p_AddOn.CALLAZA_m_WriteAccesToMenuCall();
            foreach (Entry e in callaza_i_alEntries)
            {
                if (CALLAZA_m_IsExtended(e) && !callaza_i_bExtended) continue;
                if (e.Info == "U" && !bWrite) continue;
                if ((e.Info == "L" || e.Info == "X") && CALLAZA_DEMO.CALLAZA_p_UseDemo && e.Demo != "Y") continue;
                if (e.Parent == null || !app.Menus.Exists(e.Parent) || app.Menus.Exists(e.UID)) continue;
                MenuCreationParams p = (MenuCreationParams)app.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                p.Type = e.Type == "P" ? BoMenuType.mt_POPUP : BoMenuType.mt_STRING;
                p.UniqueID = e.UID;
                p.String = e.Text;
                p.Enabled = true;
                int iPos;
                if (!int.TryParse(e.Before, out iPos))   // no position given: append, keeping the definition's order among our entries
                {
                    iPos = e.Level == 0 ? -1 : 0;
                    if (e.Level > 0) foreach (Entry o in callaza_i_alEntries) { if (o == e) break; if (o.Parent == e.Parent && app.Menus.Exists(o.UID)) iPos++; }
                }
                p.Position = iPos;
                string sImg = e.Img == "" ? "" : CALLAZA_p_AddOn.CALLAZA_p_ImagesDirectoryPath + e.Img;
                if (sImg != "" && File.Exists(sImg)) p.Image = sImg;
                app.Menus.Item(e.Parent).SubMenus.AddEx(p);
                callaza_i_alAdded.Add(e.UID);
            }
        }

        private void CALLAZA_m_Prune()
        {
            Menus menus = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Menus;
            for (int i = callaza_i_alAdded.Count - 1; i >= 0; i--)
                if (!menus.Exists((string)callaza_i_alAdded[i])) callaza_i_alAdded.RemoveAt(i);
        }
    }
}
