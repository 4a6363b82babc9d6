/*
 * Loads four XML tables from Resources into three ID-keyed dictionaries and the StringMgr string
 * store, all held on one shared instance. LoadData walks the tables in a fixed order (Level, Pack,
 * Iap, String) and clears each target just before reading it. It then parses every row's
 * attributes into a new data object and adds it under the row's ID. LoadRows does the Resources
 * lookup and XML parsing for all four tables. The maps are public and start empty, so they hold
 * nothing until LoadData has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using StaticData.Data;

namespace StaticData
{
    /// <summary>
    /// Reads the static tables from Resources/StaticData (Level, Pack, Iap and String .xml).
    /// Each table is a root element whose child elements are rows with one attribute per column.
    /// LoadData refills every map, so calling it again gives the same content.
    /// </summary>
    public class StaticDataMgr
    {
        /// <summary>
        /// Created when the type is initialized; its maps are filled only by a call to LoadData.
        /// </summary>
        public static StaticDataMgr mInstance = new StaticDataMgr();

        /// <summary>
        /// Keyed by each row's ID attribute, which is also kept in the row's mID field.
        /// </summary>
        public Dictionary<ushort, LevelData> mLevelDataMap = new Dictionary<ushort, LevelData>();
        /// <summary>
        /// Keyed by the row's ID attribute, which the PackData object itself does not store.
        /// </summary>
        public Dictionary<ushort, PackData> mPackDataMap = new Dictionary<ushort, PackData>();
        public Dictionary<ushort, IAPData> mIAPDataMap = new Dictionary<ushort, IAPData>();

        public void LoadData()
        {
            // Clearing first means Add throws only on an ID repeated inside the same table, never
            // on one left from an earlier load.
            mLevelDataMap.Clear();
            foreach (XmlElement row in LoadRows("StaticData/Level"))
            {
                LevelData data = new LevelData();
                // A failing Parse here throws out of LoadData, so the tables after this one keep
                // whatever they held before the call.
                data.mID = ushort.Parse(row.GetAttribute("ID"));
                // Enum.Parse accepts a member name (case-sensitive) or a numeric string, and
                // throws on any other text.
                data.mBoardType = Enum.Parse<GlobalDefine.EBoardType>(row.GetAttribute("BoardType"));
                data.mRow = int.Parse(row.GetAttribute("Row"));
                data.mCol = int.Parse(row.GetAttribute("Col"));
                data.mUnlockMoveCnt = int.Parse(row.GetAttribute("UnlockMoveCnt"));
                // Kept as the raw attribute text; nothing here splits or checks it.
                data.mUseBlockTyps = row.GetAttribute("UseBlockTypes");
                mLevelDataMap.Add(data.mID, data);
            }

            mPackDataMap.Clear();
            foreach (XmlElement row in LoadRows("StaticData/Pack"))
            {
                PackData data = new PackData();
                data.mGroupTypeID = ushort.Parse(row.GetAttribute("GroupTypeID"));
                data.mGroupTypeName = row.GetAttribute("GroupTypeName");
                data.mCategoryID = ushort.Parse(row.GetAttribute("CategoryID"));
                data.mCategoryName = row.GetAttribute("CategoryName");
                data.mPackName = row.GetAttribute("PackName");
                data.mLevelStartID = ushort.Parse(row.GetAttribute("LevelStartID"));
                data.mLevelEndID = ushort.Parse(row.GetAttribute("LevelEndID"));
                data.mUnlockStarCount = int.Parse(row.GetAttribute("UnlockStarCount"));
                mPackDataMap.Add(ushort.Parse(row.GetAttribute("ID")), data);
            }

            mIAPDataMap.Clear();
            foreach (XmlElement row in LoadRows("StaticData/Iap"))
            {
                IAPData data = new IAPData();
                data.mChanel = Enum.Parse<GlobalDefine.EChannel>(row.GetAttribute("Channel"));
                data.mRefName = row.GetAttribute("RefName");
                data.mIAPID = row.GetAttribute("IAPID");
                data.mIAPFunction = Enum.Parse<GlobalDefine.EIAPFunction>(row.GetAttribute("Function"));
                // InvariantCulture makes "0.99" read as 0.99 on any device culture; without it a
                // comma-decimal culture would misread or reject it.
                data.mPrice = float.Parse(row.GetAttribute("Price"), CultureInfo.InvariantCulture);
                data.mParamCount = int.Parse(row.GetAttribute("ParamCount"));
                mIAPDataMap.Add(ushort.Parse(row.GetAttribute("ID")), data);
            }

            StringMgr.Clear();
            foreach (XmlElement row in LoadRows("StaticData/String"))
            {
                // Each string row gives StringMgr a key plus its CN and EN texts.
                StringMgr.Add(row.GetAttribute("Key"), row.GetAttribute("CN"), row.GetAttribute("EN"));
            }
        }

        /// <summary>
        /// The row elements of a table, none when the table is missing.
        /// </summary>
        static List<XmlElement> LoadRows(string path)
        {
            List<XmlElement> rows = new List<XmlElement>();
            // Resources paths omit the file extension and are relative to a Resources folder; Load
            // returns null when nothing is found.
            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                // A missing table is logged and yields an empty row list, so LoadData carries on
                // and leaves that map empty rather than throwing.
                Debug.LogError("StaticDataMgr: no table " + path);
                return rows;
            }

            XmlDocument doc = new XmlDocument();
            // Malformed XML makes LoadXml throw, and nothing here catches it.
            doc.LoadXml(asset.text);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // Only element children count as rows; comments, whitespace and text nodes under
                // the root are skipped.
                if (node is XmlElement)
                {
                    rows.Add((XmlElement)node);
                }
            }
            return rows;
        }
    }
}
