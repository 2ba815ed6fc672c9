/*
 * Draws the class's assigned works as a virtual scrolling list, building only the rows near the
 * visible band. Each row shows its course, a submission progress bar, reviewed/pending/total
 * counts and a comment status label. Awake creates the shared addGameList dictionary and
 * subscribes to rowsChange. Update works like the user work view: it calls WorkAdd for rows that
 * enter the band and deactivates rows that leave it.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassWorkToolView : MonoBehaviour
{
    private ClassWorkToolModel classWorkToolModel;

    private void Awake()
    {
        classWorkToolModel = GetComponent<ClassWorkToolModel>();
        // This view creates the dictionary; Update and the controller's Clear both depend on it
        // existing.
        classWorkToolModel.addGameList = new Dictionary<int, GameObject>();
        classWorkToolModel.rowsChange += RowsChange;
    }

    private void RowsChange(List<ClassWorkList.WorkListData> _rows)
    {
        // The height is 150 per row plus 60 of padding.
        classWorkToolModel.workListGame.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _rows.Count * 150 + 60);
        
    }
 
        //id=item的id=第几个
        private void WorkAdd(int _id)
        {
        GameObject game = Singleton<ObjectPool>.Instance.Add(ResType.WorkListJdBtn, 1)[0];
        game.name = _id.ToString();
        classWorkToolModel.addGameList[_id] = game;
        game.transform.SetParent(classWorkToolModel.workListGame.transform, false);
        game.transform.localPosition = new Vector2(0, -_id * 150 - 20);
        // The level and course name come from the course looked up by taskReadNumber, while the
        // unit comes from the row's own taskReadUnit.
        game.transform.Find("Text").GetComponent<Text>().text = "Lv." + ResourcePool.GetCourse(classWorkToolModel.rows[_id].taskReadNumber).readLevel + " Unit-" + classWorkToolModel.rows[_id].taskReadUnit + " " + ResourcePool.GetCourse(classWorkToolModel.rows[_id].taskReadNumber).readCnName  ;
            game.transform.Find("book").gameObject.SetActive(false);
            game.transform.Find("song").gameObject.SetActive(false);
            game.transform.Find("CommentBtn").GetComponent<Image>().enabled = false;
            // The button is turned back on because an earlier use of this pooled object may have
            // hidden it.
            game.transform.Find("CommentBtn").gameObject.SetActive(true);
        
            // jdTotal counts every status except -1, dd counts status 0 and yd counts status 1.
            // For example, the statuses [-1, 0, 1, 1] give jdTotal 3, dd 1 and yd 2.
            var jdTotal = 0;
            var yd = 0;
            var dd = 0;
        for (int i = 0; i < classWorkToolModel.rows[_id].studentTaskDetailList.Count; i++)
        {
            if (classWorkToolModel.rows[_id].studentTaskDetailList[i].commentStatus != -1)
            {
                jdTotal++;
            }
            if (classWorkToolModel.rows[_id].studentTaskDetailList[i].commentStatus == 0)
            {
                dd++;
            }
            if (classWorkToolModel.rows[_id].studentTaskDetailList[i].commentStatus == 1)
            {
                yd++;
            }
        }
        // The bar is 251 wide at 100%; 6 of 12 submitted gives 125.5. An empty detail list gives
        // an empty bar.
        game.transform.Find("jd/jd").GetComponent<RectTransform>().sizeDelta = new Vector2(classWorkToolModel.rows[_id].studentTaskDetailList.Count == 0 ? 0 : ((float)jdTotal / classWorkToolModel.rows[_id].studentTaskDetailList.Count) * 251f, game.transform.Find("jd/jd").GetComponent<RectTransform>().sizeDelta.y);
        // The text shows reviewed/pending/total; the example above reads 2/1/4.
        game.transform.Find("messageJd").GetComponent<Text>().text = "<color='#71ADFA'>" + yd + "</color>/<color='#EB6E41'>" + dd + "</color>/" + classWorkToolModel.rows[_id].studentTaskDetailList.Count;
        // When no entry has status 0 or 1, the comment button is hidden.
        if (yd == 0 && dd == 0)
        {
            game.transform.Find("CommentBtn").gameObject.SetActive(false);
        }
        // The first status 0 found sets the pending label and stops the loop; otherwise the
        // reviewed label is set at the last index. With an empty list, neither branch runs and the
        // label keeps its earlier text.
        for (int i = 0; i < classWorkToolModel.rows[_id].studentTaskDetailList.Count; i++)
        {
            
            if (classWorkToolModel.rows[_id].studentTaskDetailList[i].commentStatus == 0)
            {
                game.transform.Find("CommentBtn/Text").GetComponent<Text>().text = "<color='#EB6E41'>待点评</color>";
                break;
            }
            else if (i == classWorkToolModel.rows[_id].studentTaskDetailList.Count-1)
            {
                game.transform.Find("CommentBtn/Text").GetComponent<Text>().text = "已点评";
            }
        }
        // Any readType other than book or song leaves both icons hidden.
        switch ((CourseType)ResourcePool.GetCourse(classWorkToolModel.rows[_id].taskReadNumber).readType)
            {
                case CourseType.book:
                    game.transform.Find("book").gameObject.SetActive(true);
                    break;

                case CourseType.song:
                    game.transform.Find("song").gameObject.SetActive(true);

                    break;
            }
            game.name = _id.ToString();
                // The listener is attached once per pooled object and reads the row index from the
                // name at click time. It opens the students' work UI with that whole row.
                if (!game.GetComponent<Button>())
                {
                    game.AddComponent<Button>().onClick.AddListener(() =>
                    {
                    Singleton<UIManager>.Instance.OpenUI(UIType.ClassData_StudentsWorkTool, classWorkToolModel.rows[int.Parse(game.name)]);
                    });
                }

        }

    private void OnDestroy()
    {
        classWorkToolModel.rowsChange -= RowsChange;
    }

    private void Update()
    {
        if (classWorkToolModel.rows != null)
        {
            for (int i = 0; i < classWorkToolModel.rows.Count; i++)
            {
                // This uses the same band test as the user work view: listY - 150i must lie
                // between -screenHeight and screenHeight/2.
                if (classWorkToolModel.workListGame.transform.localPosition.y - i * 150 > -Global.screenHeight && classWorkToolModel.workListGame.transform.localPosition.y - i * 150 < Global.screenHeight / 2f)
                {
                    if (!classWorkToolModel.addGameList.ContainsKey(i))
                    {
                        // The null placeholder reserves the index until WorkAdd stores the real
                        // object.
                        classWorkToolModel.addGameList.Add(i, null);
                        WorkAdd(i);
                    }
                }
                else
                {
                    if (classWorkToolModel.addGameList.ContainsKey(i))
                    {
                        classWorkToolModel.addGameList[i].SetActive(false);
                        classWorkToolModel.addGameList.Remove(i);
                    }
                }
            }
        }
    }
}
