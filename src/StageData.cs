/*
 * Reading course catalog as nested lists. Each LevelInfo is one stage of a reading level and holds
 * its units, and each UnitInfo holds the readings taught in it as CourseInfo. Scores and lock and
 * open flags are plain ints and strings copied from the reply, with no logic in these types.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// data is the whole list of levels with no total, unlike the paged replies that expose total and
/// rows.
/// </summary>
public class StageData : BaseData
{
    public List<LevelInfo> data { get; set; }


    public class LevelInfo
    {
        public string createTime { get; set; }
        public int id { get; set; }
        public int levelOpen { get; set;}
        public int readLevel { get; set; }
        public int readStage { get; set; }
        public string stageText { get; set; }
        public string studyLevel { get; set; }
        public string studyObjective { get; set; }
        public string studyTarget { get; set; }
        public string reading { get; set; }
        public int score { get; set; }
        public string sentence { get; set; }
        public int sentenceScore { get; set; }
        public string song { get; set; }
        public string test { get; set; }
        public int unit { get; set; }
        /// <summary>
        /// Units are nested per level, so finding one reading means walking data, then unitList,
        /// then readInfoList.
        /// </summary>
        public List<UnitInfo> unitList { get; set; }

    }
    public class UnitInfo
    {
        public int basicScore { get; set; }
        public int buyLock { get; set; }
        public string cover { get; set; }
        public string description { get; set; }
        public string extra { get; set; }
        public int extraScore { get; set; }
        public string grammar { get; set; }
        public int grammarScore { get; set; }
        public int id { get; set; }
        public string keysPoint { get; set; }
        public string knowledge { get; set; }
        public int level { get; set; }
        public int unit { get; set; }
        public string name { get; set; }
        public string phonics { get; set; }
        public string song { get; set; }
        public string test { get; set; }
        public string reading { get; set; }
        public int sentenceScore { get; set; }
        public string sentence { get; set; }
        public int score { get; set; }
        /// <summary>
        /// Each CourseInfo also repeats readLevel and readUnit, so a reading can be matched to its
        /// level and unit without its parent objects.
        /// </summary>
        public List<CourseInfo> readInfoList { get; set; }
    }
    public class CourseInfo
    {
        public string createTime { get; set; }
        public int id { get; set; }
        public int ifRecommend { get; set; }
        public int likeCount { get; set; }
        public string readCnName { get; set; }
        public string readCoverImg { get; set; }
        public string readEnName { get; set; }
        public int readFree { get; set; }
        public string readJsonId { get; set; }
        public int readJsonVersion { get; set; }
        public int readLevel { get; set; }
        public int readLock { get; set; }
        public string readNumber { get; set; }
        public int readOpen { get; set; }
        public int readSort { get; set; }
        public int readStyle { get; set; }
        public string readSystemImg { get; set; }
        public string readSystemName { get; set; }
        public int readTag { get; set; }
        public int readType { get; set; }
        public int readUnit { get; set; }
        public string updateTime { get; set; }
    }
}
