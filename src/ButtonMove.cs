/*
 * Moves a virtual endoscope and its light along a center-line path, driven by insertion values
 * read from numbered CSV files once a button press sets the start flag. Start turns the
 * center-line mesh vertices into a world-space path by nearest-neighbour chaining from the
 * camera's position and caches each segment length. updateForInvoke runs on a 0.0333 s repeating
 * timer, reads the next CSV and walks posIndex and the camera forward or back along the path,
 * carrying leftover distance across points. The light is moved to the camera's position after
 * every move.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

public class ButtonMove : MonoBehaviour
{
    public GameObject centerLines;
    public GameObject virtualEndoscope;
    public GameObject lightSource;

    /// <summary>
    /// Index of the last path point passed; the camera lies on the segment from it to the next
    /// point.
    /// </summary>
    private int posIndex = 0; //どこまで食い込んだか
    private int whileCount = 0; //何回反復してきたか
    private float beforeDistance = 0; //一つ前（CSVから食い込み量を何direrenceか）
    bool Is_starting;

    private List<Vector3> worldVertices = new List<Vector3>(); //ローカル座標で記録されている中心線点群を，ワールド座標に
    private List<Vector3> sortedWorldVertices = new List<Vector3>(); //カメラが動いて行くであるう点群を格納
    private List<float> distanceOfPointsList = new List<float>(); //ワールド座標に映し替えた中心店とポイント間の距離リスト
    /// <summary>
    /// Scales the raw CSV value, so 0.5 becomes about 5.0645 world units.
    /// </summary>
    private float nomalizedNum = 10.129032f; //移動距離の正規化(実験データで進んだ距離を3次元モデルに対応づける)
    private string basePath = @"C:\UnityWorkSpace\";

    public void OnClick()
    {
        // The flag is never cleared here, and the object found at Canvas/Button is destroyed.
        Is_starting = true;
        var gameObject = GameObject.Find("Canvas/Button");
        Destroy(gameObject);
    }

    void Start()
    {
        //ローカル座標 -> ワールド座標に移し替え
        Matrix4x4 localToWorld = centerLines.transform.localToWorldMatrix;
        var centerVertices = centerLines.GetComponent<MeshFilter>().mesh.vertices;
        foreach (var nextItem in centerVertices) { worldVertices.Add(localToWorld.MultiplyPoint3x4(nextItem)); }

        // worldVertices itself is passed and sortNearestPoint removes every point from it, so
        // afterwards only sortedWorldVertices holds the path.
        sortedWorldVertices = sortNearestPoint(virtualEndoscope.transform.position, worldVertices);
        distanceOfPointsList = getDistanceOfPointList(sortedWorldVertices);

        if (worldVertices != null)
        {
            // Needs at least two path points.
            virtualEndoscope.transform.position = sortedWorldVertices[0];
            lightSource.transform.position = sortedWorldVertices[0];
            virtualEndoscope.transform.LookAt(sortedWorldVertices[1]);
        }
        else
        {
            Debug.Log("ヌル！！！");
        }

        //FixedUpdateは0.02秒ごとに動くので，理想30fpsにしたい0.0333秒ごとに動かす
        this.InvokeRepeating("updateForInvoke", 0, 0.0333f);
    }

    /// <summary>
    /// Entry i is the length from path point i to i + 1, so the list is one shorter than the path.
    /// </summary>
    List<float> getDistanceOfPointList(List<Vector3> movePoints)
    {
        List<float> resList = new List<float>();
        for (int i = 0; i < movePoints.Count - 1; i++)
        {
            resList.Add((movePoints[i + 1] - movePoints[i]).magnitude);
        }
        return resList;
    }

    //CSVが更新されていたら，食い込んだ量を取得
    float getInsertionDistance(string pathToCSV)
    {
        // Returns the file's first field times nomalizedNum if it differs from the last value
        // read, else 0; e.g. 0.5 after 0.3 returns about 5.0645, and a repeated 0.5 returns 0. A
        // missing file returns 0 and leaves whileCount unchanged.
        float resultDistance = 0; //戻り値．食い込んだ量を表わす
        float currentDistance = 0; //大きくなったら食い込んだ量が増えたことになる量を表わす

        if (File.Exists(pathToCSV)) //ファイルが存在する
        {
            var result = new List<string>();
            using var reader = new StreamReader(pathToCSV);
            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                var values = line.Split(',');
                result.AddRange(values);
            }
            // An empty file leaves result empty, so this throws before whileCount advances.
            currentDistance = float.Parse(result[0]); //一行目
                                                      //ファイル開いて読み込んだけど，数値の更新がない時は駆動させない
            if (beforeDistance != currentDistance)
            {
                resultDistance = currentDistance * nomalizedNum;
                beforeDistance = currentDistance; //前の量更新
            }
            result.Clear();
            reader.Close();
            whileCount++;
        }
        return resultDistance;
    }

    /// <summary>
    /// Greedy chain: the vertex nearest initCameraPoint comes first, then each step appends the
    /// remaining vertex nearest the last one. Removals act on the worldVertices field, so
    /// centerVertices must be that list. E.g. (0,0,0), (2,0,0), (1,0,0) from (0.1,0,0) give
    /// (0,0,0), (1,0,0), (2,0,0).
    /// </summary>
    List<Vector3> sortNearestPoint(Vector3 initCameraPoint, List<Vector3> centerVertices)
    {
        //カメラが動いて行くであるう点群を格納するリストを初期化
        var linePointSortedList = new List<Vector3>();
        float smallest = float.MaxValue;
        Vector3 nextItem = new Vector3();

        //最初に取る点を抽出
        foreach (var item in centerVertices)
        {
            float distance = (item - initCameraPoint).magnitude;
            if (distance < smallest)
            {
                nextItem = item;
                smallest = distance;
            }
        }

        //最初に取る点をlistに
        linePointSortedList.Add(nextItem);
        worldVertices.Remove(nextItem); //最初に取る点をワールド座標リストから削除
        Vector3 beforeItem = nextItem;

        //ソートされた座標列を格納するリストに，最寄りの座標列を格納していく．
        for (int count = centerVertices.Count, i = 0; i < count; i++)
        {
            // The count was read after the first removal, so this runs N - 1 times and the path
            // holds all N vertices; ties keep the earlier vertex.
            smallest = float.MaxValue;

            foreach (var item in worldVertices)
            {
                float distance = (item - beforeItem).magnitude;

                if (distance < smallest)
                {
                    nextItem = item;
                    smallest = distance;
                }
            }

            linePointSortedList.Add(nextItem); //一つ中心線の点を格納したら
            worldVertices.Remove(nextItem);
            beforeItem = nextItem; //前の点を更新
        }
        return linePointSortedList;
    }

    //指定したiから適当にn個ずっと飛ばしながら5個重心
    Vector3 calcBarycenter(List<Vector3> centers, int index)
    {
        // Averages up to Count / 50 points, every fifth from index, stopping at the list end; e.g.
        // 200 points from index 10 average points 10, 15, 20 and 25. Under 50 points nothing is
        // collected and Average throws.
        int jump = 5; //重心を取る個数
        int numForBallance = centers.Count / 50; //重心を5個ずつ
        List<Vector3> jumpForBalance = new List<Vector3>();
        int len = centers.Count;

        for (int i = 0; i < numForBallance; i++)
        {
            if (len <= index + i * jump) { break; }
            jumpForBalance.Add(centers[index + i * jump]);
        }
        return new Vector3(jumpForBalance.Average(V => V.x), jumpForBalance.Average(V => V.y), jumpForBalance.Average(V => V.z));
    }

    private void updateForInvoke()
    {
        //note:CSVのパスは，実験に合わせてiを一つ進める必要あり
        string readCSVPath = basePath + whileCount.ToString() + ".csv"; //CSVのパスに，0~nの整数をいれる
        // Files are read each tick even before the start flag is set, so their distances are
        // dropped.
        float insertionDistanceCheck = getInsertionDistance(readCSVPath); //食い込んだ量（絶対値）

        if (Is_starting)
        {
            //前進
            if (0 < insertionDistanceCheck && posIndex != sortedWorldVertices.Count - 1)
            {
                // Forward: the distance is first spent reaching point posIndex + 1; if it ends
                // short, the camera turns toward that point and moves along its local forward
                // axis.
                float distanceToNextIndex = (virtualEndoscope.transform.position - sortedWorldVertices[posIndex + 1]).magnitude; //次のポイント座標まで
                if (insertionDistanceCheck <= distanceToNextIndex) //カメラから次のポイントまで移動したい距離が大きい
                {
                    virtualEndoscope.transform.LookAt(sortedWorldVertices[posIndex + 1]);
                    virtualEndoscope.transform.Translate(0, 0, insertionDistanceCheck);
                    lightSource.transform.position = virtualEndoscope.transform.position;
                }
                else
                {
                    // Leftover distance crosses whole segments; e.g. lengths [2, 3, 4], camera on
                    // point 0, 5.06 to move: 2 reaches point 1, 3 passes point 2, then 0.06 is
                    // moved toward point 3 with posIndex 2.
                    insertionDistanceCheck -= distanceToNextIndex;
                    posIndex++;
                    while (true)
                    {
                        if (posIndex == sortedWorldVertices.Count - 1)
                        {
                            // At the last point any remaining distance is dropped, and the
                            // posIndex test above then ignores later forward values.
                            virtualEndoscope.transform.position = sortedWorldVertices[posIndex];
                            lightSource.transform.position = virtualEndoscope.transform.position;
                            break;
                        }
                        if (insertionDistanceCheck < distanceOfPointsList[posIndex])
                        {
                            virtualEndoscope.transform.position = sortedWorldVertices[posIndex];
                            virtualEndoscope.transform.LookAt(sortedWorldVertices[posIndex + 1]);
                            virtualEndoscope.transform.Translate(0, 0, insertionDistanceCheck);
                            lightSource.transform.position = virtualEndoscope.transform.position;
                            break;
                        }
                        insertionDistanceCheck -= distanceOfPointsList[posIndex];
                        posIndex++;
                    }
                }
            }
            //後進
            else if (insertionDistanceCheck < 0)
            {
                insertionDistanceCheck = -insertionDistanceCheck;
                // Backward: the distance first returns the camera to point posIndex, moving back
                // while still facing point posIndex + 1.
                float distanceToNextIndex = (virtualEndoscope.transform.position - sortedWorldVertices[posIndex]).magnitude; //次のポイント座標まで
                if (insertionDistanceCheck <= distanceToNextIndex)
                {
                    virtualEndoscope.transform.LookAt(sortedWorldVertices[posIndex + 1]);
                    virtualEndoscope.transform.Translate(0, 0, (-insertionDistanceCheck));
                    lightSource.transform.position = virtualEndoscope.transform.position;
                }
                else
                {
                    insertionDistanceCheck -= distanceToNextIndex;
                    while (true)
                    {
                        if (posIndex == 0)
                        {
                            virtualEndoscope.transform.position = sortedWorldVertices[posIndex];
                            lightSource.transform.position = virtualEndoscope.transform.position;
                            break;
                        }

                        if (insertionDistanceCheck < distanceOfPointsList[posIndex - 1])
                        {
                            // Places the camera offsetNum of the way back from point posIndex
                            // toward posIndex - 1, facing point posIndex; e.g. 1.44 left on a
                            // segment of 3 gives 0.48. posIndex then drops so the camera again
                            // lies on the segment starting there.
                            float offsetNum = insertionDistanceCheck / distanceOfPointsList[posIndex - 1];
                            Vector3 offsetVec = sortedWorldVertices[posIndex] - sortedWorldVertices[posIndex - 1];
                            virtualEndoscope.transform.position = new Vector3(sortedWorldVertices[posIndex].x - offsetVec.x * offsetNum, sortedWorldVertices[posIndex].y - offsetVec.y * offsetNum, sortedWorldVertices[posIndex].z - offsetVec.z * offsetNum);
                            virtualEndoscope.transform.LookAt(sortedWorldVertices[posIndex]);
                            lightSource.transform.position = virtualEndoscope.transform.position;
                            posIndex--;
                            break;
                        }
                        insertionDistanceCheck -= distanceOfPointsList[posIndex - 1];
                        posIndex--;
                    }
                }
            }
        }
    }
}
