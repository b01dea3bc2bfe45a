/*
 * Fills a UI area with drifting clouds, configured from a map's cloud table entry. Initialize must
 * run first. It records the area, reads speed, direction, counts and spawn edge via DataSetting,
 * and precomputes two candidate position lists. StartPosList is a jittered grid over the whole
 * area, and initPosList is a jittered line just outside the spawn edge. GenerateClouds then places
 * the starting clouds from the grid, adds new ones from the spawn line on a timer, and moves every
 * cloud each frame. A cloud is removed once it has entered the area and left it again. cloudList
 * and each Cloud's _index must stay in step for removal to hit the right entry.
 */
using UnityEngine;
using Datapool;
using Datapool.Staticdata;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Codex
{
    public class CloudGenerator : MonoBehaviour
    {
        /// <summary>
        /// Upper bound, exclusive, of the random x jitter; y jitter uses 150 instead.
        /// </summary>
        const int DIFF_RANGE = 300;
        const int LEFT = 0;
        const int RIGHT = 1;
        const int UP = 2;
        const int DOWN = 3;

        [SerializeField] private Sprite cloudImage;
        [SerializeField] private GameObject resCloud;
        private int spawnTime;
        private float moveSpd;
        private int spawnDir;
        private int maxCloudNum;
        private int startCloudNum;
        private Vector3 glovalMoveVec;
        private int spawn_x;
        private int spawn_y;
        private RectTransform targetRect;
        private Vector2 cameraPos;

        /// <summary>
        /// Live clouds; each Cloud's _index equals its position in this list.
        /// </summary>
        private List<Cloud> cloudList = new List<Cloud>();
        private List<Vector2> initPosList = new List<Vector2>();
        private List<Vector2> StartPosList = new List<Vector2>();

        /// <summary>
        /// Per-cloud state. _size is the on-screen size (sizeDelta times scale). _startpos is the
        /// position already set when the cloud is built.
        /// </summary>
        public class Cloud
        {
            public GameObject _obj;
            public RectTransform _rect;
            public Image _img;
            public Vector2 _size;
            public int _index;
            public Vector2 _startpos;
            public bool _isInArea;

            public Cloud(GameObject obj, RectTransform rect, Image img, int index)
            {
                _obj = obj;
                _rect = rect;
                _img = img;
                _index = index;
                _size = new Vector2(_rect.sizeDelta.x * _rect.localScale.x, _rect.sizeDelta.y * _rect.localScale.y);
                _startpos = rect.localPosition;
                _isInArea = false;
            }
        }

        public void Initialize(Maplist map, RectTransform spawnArea)
        {
            targetRect = spawnArea;
            cameraPos = new Vector2(map.camera_pos_x, map.camera_pos_y);
            RectTransform rect = resCloud.GetComponent<RectTransform>();
            Vector2 cloudSize = new Vector2(rect.sizeDelta.x * rect.localScale.x, rect.sizeDelta.y * rect.localScale.y);
            // Must follow the targetRect assignment, because DataSetting reads the area's width
            // and height for the right and up spawn edges.
            DataSetting(cloudSize, map.cloud_id);

            // Each cell of a cloud-sized grid gets three candidates. n = 0 is the cell centre, and
            // n = 1 and 2 add random offsets scaled by n, so up to 598 in x. Example: a 600x300
            // area with 200x100 clouds gives 3x3 cells and 27 positions. A fractional ratio such
            // as 650/200 = 3.25 adds a fourth column.
            for (int card = 0; card < targetRect.rect.width / cloudSize.x; card++)
            {
                for (int line = 0; line < targetRect.rect.height / cloudSize.y; line++)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        float x = card * cloudSize.x + (cloudSize.x / 2) + (n * UnityEngine.Random.Range(0, DIFF_RANGE));
                        float y = line * cloudSize.y + (cloudSize.y / 2) + (n * UnityEngine.Random.Range(0, 150));
                        Vector2 startPos = new Vector2(x, y);
                        StartPosList.Add(startPos);
                    }
                }
            }

            // Values 2 and 3 are UP and DOWN; those spawn along a horizontal line at spawn_y, the
            // others along a vertical line at spawn_x.
            if (spawnDir == 2 || spawnDir == 3)
            {
                for (int card = 0; card < targetRect.rect.width / cloudSize.x; card++)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        float x = card * cloudSize.x + (n * UnityEngine.Random.Range(0, DIFF_RANGE));
                        Vector2 pos = new Vector2(x, spawn_y);
                        initPosList.Add(pos);
                    }
                }
            }
            else
            {
                for (int line = 0; line < targetRect.rect.height / cloudSize.y; line++)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        float y = line * cloudSize.y + (n * UnityEngine.Random.Range(0, 150));
                        Vector2 pos = new Vector2(spawn_x, y);
                        initPosList.Add(pos);
                    }
                }
            }
        }

        void DataSetting(Vector2 size, int id)
        {
            // spawn_direction chooses a line half a cloud outside one edge, so new clouds begin
            // just out of view. The unused coordinate is set to -1 and replaced when the candidate
            // lists are built.
            Cloudsetting table = DATAPOOL.ROOT.Cloudsetting.findById(id);
            spawnDir = table.spawn_direction;
            switch (spawnDir)
            {
                case LEFT:
                    spawn_x = -(int)size.x/2;
                    spawn_y = -1;
                    break;
                case RIGHT:
                    spawn_x = (int)targetRect.rect.width + ((int)size.x / 2);
                    spawn_y = -1;
                    break;
                case UP:
                    spawn_x = -1;
                    spawn_y = (int)targetRect.rect.height+ ((int)size.y / 2);
                    break;
                case DOWN:
                    spawn_x = -1;
                    spawn_y = -(int)size.y / 2;
                    break;
            }
            // move_direction is in degrees, measured counter-clockwise from +x: 0 moves right and
            // 90 moves up.
            var radian = table.move_direction * Mathf.Deg2Rad;
            glovalMoveVec = new Vector3((float)Math.Cos(radian), (float)Math.Sin(radian), 0);

            startCloudNum = table.start_spawn_num;
            maxCloudNum = table.max_num;
            // Distance added per frame in Move, not scaled by frame time, so drift speed follows
            // the frame rate.
            moveSpd = table.move_spd / 10;
            spawnTime = table.spawn_turm;
        }

        /// <summary>
        /// Places the starting clouds, then every spawn_turm seconds adds one on the spawn line
        /// while fewer than max_num are shown; every frame each cloud drifts and is removed once it
        /// has left the area. Initialize must have run first.
        /// </summary>
        public void GenerateClouds()
        {
            // Initial clouds come from the grid so the area is already covered; timed clouds come
            // from the spawn line.
            for (int i = 0; i < startCloudNum; i++)
            {
                Generate(StartPosList);
            }

            Observable.Interval(TimeSpan.FromSeconds(spawnTime))
                .Where(_ => cloudList.Count < maxCloudNum)
                .Subscribe(_ => Generate(initPosList))
                .AddTo(this);

            Observable.EveryUpdate()
                .Subscribe(_ =>
                {
                    // Iterates over a copy because DestroyCheck may remove the cloud from
                    // cloudList during the loop.
                    foreach (var cloud in cloudList.ToList())
                    {
                        Move(cloud);
                        DestroyCheck(cloud);
                    }
                })
                .AddTo(this);
        }

        private void Generate(List<Vector2> posList)
        {
            if(resCloud == null)
            {
                return;
            }
            // Adds a copy of the prefab under this object; the prefab itself is never moved.
            GameObject cloudobj = gameObject.Add(resCloud);
            RectTransform cloudRect = cloudobj.GetComponent<RectTransform>();
            Vector2 pos = posList[UnityEngine.Random.Range(0, posList.Count-1)];
            // Position is set before the Cloud is built so that _startpos records it.
            cloudRect.localPosition = SetCloudPosStart(pos);
            Image cloudImg = cloudobj.GetComponent<Image>();
            // Random.Range(0, 255) yields 0 to 254, so just over half the clouds take cloudImage
            // and the rest keep the prefab's sprite; the 180° flip below is chosen the same way.
            if (UnityEngine.Random.Range(0, 255) % 2 == 0)
            {
                cloudImg.sprite = cloudImage;
            }
            if (UnityEngine.Random.Range(0, 255) % 2 == 0)
            {
                cloudRect.localEulerAngles = new Vector3(0, 0, 180);
            }
            // The new cloud's index is its position once appended.
            int index = cloudList.Count();
            Cloud cloud = new Cloud(cloudobj, cloudRect, cloudImg, index);
            cloudList.Add(cloud);
        }


        private void DestroyCloud(Cloud cloud)
        {
            Destroy(cloud._obj);
            // Removes by index, then shifts every later cloud's _index down by one so each still
            // matches its list position.
            cloudList.RemoveAt(cloud._index);
            List<Cloud> targetList = cloudList.Where(x => x._index > cloud._index).ToList();
            targetList.ForEach(x => x._index--);
        }

        private void DestroyCheck(Cloud cloud)
        {
            // Tests whether the cloud's bounds overlap the area, with the area spanning 0 to width
            // and 0 to height in local coordinates.
            if (cloud._rect.localPosition.x - cloud._size.x / 2 <= targetRect.rect.width &&
                cloud._rect.localPosition.x + cloud._size.x / 2 >= 0 &&
                cloud._rect.localPosition.y - cloud._size.y / 2 <= targetRect.rect.height &&
                cloud._rect.localPosition.y + cloud._size.y / 2 >= 0)
            {
                if (!cloud._isInArea)
                {
                    cloud._isInArea = true;
                }
                return;
            }
            // Only a cloud that has been inside is removed; a cloud spawned outside survives until
            // it first enters. One that never enters is never removed.
            if (cloud._isInArea)
            {
                DestroyCloud(cloud);
            }
        }

        /// <summary>
        /// If another cloud already started at this position, the result is the last StartPosList
        /// entry that differs from it. That replacement comes from StartPosList whichever list the
        /// candidate came from.
        /// </summary>
        private Vector2 SetCloudPosStart(Vector2 startPos)
        {
            Vector2 result = startPos;
            if (cloudList.Count == 0)
            {
                return result;
            }
            if (cloudList.Any(x => x._startpos == startPos))
            {
                List<Vector2> posList = StartPosList.Where(x => x != startPos).ToList();
                foreach (var pos in posList)
                {
                    result = pos;
                }
            }
            return result;
        }
        /// <summary>
        /// Tries other spawn-line positions, keeping the last one no cloud started at; if all are
        /// taken the given position is returned.
        /// </summary>
        private Vector2 SetCloudPos(Vector2 startPos)
        {
            Vector2 result = startPos;
            if (cloudList.Count == 0)
            {
                return result;
            }
            if (cloudList.Any(x => x._startpos == startPos))
            {
                List<Vector2> posList = initPosList.Where(x => x != startPos).ToList();
                foreach (var pos in posList)
                {
                    if (!cloudList.Any(x => x._startpos == pos))
                    {
                        result = pos;
                    }
                }
            }
            return result;
        }

        private void Move(Cloud cloud)
        {
            if (cloud == null)
            {
                return;
            }
            Vector3 moveDir = (Vector3.Normalize(glovalMoveVec));
            RectTransform cloudrect = cloud._rect;
            cloudrect.localPosition = cloudrect.localPosition + (moveDir * moveSpd);
        }

        private void OnDestroy()
        {
            // Drops the references and the list; subscriptions added with AddTo(this) end with
            // this component.
            resCloud = null;
            cloudImage = null;
            cloudList.Clear();
        }
    }
}
