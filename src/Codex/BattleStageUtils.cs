/*
 * Static helpers for a battle scene that place enemy guardian objects, fit them into the camera
 * view and steer the main camera toward the enemies that are still alive, mostly animating with
 * iTween. Most placement and camera methods first pass the input array through GetValidEnemys,
 * which builds an ArrayList of non-null objects that have a Collider, and then work on that list,
 * so an index into the list can differ from the same enemy's index in the original array. The
 * view-fitting code changes the camera's pose and aspect only for the test and puts them back
 * before it returns. Further helpers find named marker children ("null_" parts) used as look-at
 * targets and UI anchors, convert world positions to canvas units, set layers, change guardian
 * motion speed, run a shake coroutine, turn a resistance ratio into a code, and call back when an
 * animation ends through UniRx.
 */
using Datapool.Staticdata;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;

using UnityEngine.UI;
using Object = UnityEngine.Object;


namespace Codex
{
    public static class BattleStageUtils
    {
        /// <summary>
        /// Result of GetRemainedEnemyState: LeftSide when the surviving enemies include the first
        /// valid enemy, RightSide when they end at the last one, and Invalid when ArrangeCamera
        /// should keep the camera's default yaw.
        /// </summary>
        public enum RemainedEnemyState
        {
            LeftSide,
            RightSide,
            Invalid,
        }

        /// <summary>
        /// Added to the camera's Z to build the point that EnemyLookAtCamera and LookAtCamera make
        /// guardians turn toward.
        /// </summary>
        public static readonly float CameraLookAtOffSet = 3f;
        /// <summary>
        /// Duration in seconds of the iTween.LookTo that EnemyLookAtCamera starts on each enemy.
        /// </summary>
        public static readonly float EnemyLookAtCameraTime = 0.2f;
        public static readonly float EnemyArrangeOneSideSpace = 1f;
        /// <summary>
        /// Lower limit for the Z offset search in SetEnemyApperZcoordDistance, which steps the
        /// offset down from 0 in 0.5 steps until the enemies fit or this value is reached.
        /// </summary>
        public static readonly float EnemyAppearMaxZDistance = -25f;
        /// <summary>
        /// Extra height added to the top of a bounds box in IsObjectInCamera, so the space above
        /// the model must also be on screen.
        /// </summary>
        public static readonly float HpGaugeHeightOffset = 0.3f;
        public static readonly float GuardianFootPosOffset = 1.5f;

        public static readonly float ArangeCameraTime = 1f;


        /// <summary>
        /// Speed multiplier that ChangeMotionSpeedType passes to each guardian for
        /// MotionSpeedType.SlowMotion.
        /// </summary>
        public static readonly float SlowMotionSpeed = 0.2f;


        /// <summary>
        /// Maps each marker kind to the child object name that GetNullPartsObject searches for; a
        /// type missing from this map makes that lookup log an error and return null.
        /// </summary>
        public static readonly Dictionary<NullPartsType, string> NullPartsDic = new Dictionary<NullPartsType, string>
        {
            { NullPartsType.Head, "null_a" },
            { NullPartsType.Center, "null_b" },
            { NullPartsType.Foot, "null_c" },
            { NullPartsType.Face, "null_d" },
        };

        /// <summary>
        /// 通常バトル時のカメラとの最小距離.
        /// </summary>
        public static readonly float CamToEnemyMinDistanceZakoBattle = 16.5f;

        /// <summary>
        /// Reads the boss's bosscam_mindis from the Enemy_guardian data and returns it when the
        /// record exists and the value is non-zero, which includes negative values; otherwise it
        /// falls back to the 16.5 used in normal battles.
        /// </summary>
        public static float GetCamToEnemyMinDistanceBossBattle(int enemyGuardianId)
        {
            var enemyGuardian = DatapoolFinder.findbyID(DATAPOOL.ROOT.Enemy_guardian, enemyGuardianId);
            if (enemyGuardian != null && Math.Abs(enemyGuardian.bosscam_mindis) > 0)
            {
                return enemyGuardian.bosscam_mindis;
            }
            return CamToEnemyMinDistanceZakoBattle;
        }

        /// <summary>
        /// Entry point for horizontal placement. bossIndex refers to enemyObjects, so it is turned
        /// into an index in the filtered list; an out-of-range index, or a boss that was filtered
        /// out, becomes -1, and stride mode then falls back to the normal layout.
        /// </summary>
        public static void ArrangeEnemyGuardians(GameObject[] enemyObjects, int bossIndex, bool isBossStride)
        {
            if (enemyObjects == null) { return; }
            ArrayList validEnemys = new ArrayList();
            GetValidEnemys(enemyObjects, ref validEnemys); // 作業対象の取得

            if (isBossStride)
            {
                // Example: enemyObjects [A, null, B] with bossIndex 2 gives validEnemys [A, B],
                // and IndexOf(B) yields 1.
                int validBossIndex = (bossIndex >= 0 && bossIndex < enemyObjects.Length) ? validEnemys.IndexOf(enemyObjects[bossIndex]) : -1;
                ArrangeEnemyBossStrideMode(validEnemys, validBossIndex);
            }
            else
            {
                ArrangeEnemyNormalMode(validEnemys);
            }
        }

        /// <summary>
        /// Centres the row on x = 0 and places the enemies in list order from +X toward -X, each
        /// touching the next, using their initial bounds widths. Only X changes; Y and Z are kept.
        /// Every valid enemy needs a GuardianController. An empty list does nothing.
        /// </summary>
        private static void ArrangeEnemyNormalMode(ArrayList validEnemys)
        {
            // 中央を基準に置く
            float myWidthSum = 0; // 対象が配置する横幅
            foreach (GameObject enemy in validEnemys)
            {
                myWidthSum += enemy.GetComponent<GuardianController>().MyInitialBoundsSize.x;
            }
            // Example: widths 2 and 4 give a sum of 6, so the row starts at x = 3. The first
            // centre is 2 (spanning 1..3), then the position drops by 1 and by 2 to give the
            // second centre at -1 (spanning -3..1).
            float wallPos = myWidthSum / 2f;
            float nowPos = wallPos;

            for (int i = 0; i < validEnemys.Count; i++)
            {
                var enemy = validEnemys[i] as GameObject;
                Vector3 size = enemy.GetComponent<GuardianController>().MyInitialBoundsSize;

                if (i == 0)
                {
                    nowPos -= size.x / 2f;
                }

                // 配置
                enemy.transform.position = new Vector3(nowPos, enemy.transform.position.y, enemy.transform.position.z);

                // Moves past the right half of the current enemy and then the left half of the
                // next one, so adjacent bounds meet edge to edge without overlapping.
                nowPos -= size.x / 2f;
                if (i + 1 < validEnemys.Count)
                {
                    var nextEnemy = validEnemys[i + 1] as GameObject;
                    var nextSize = nextEnemy.GetComponent<GuardianController>().MyInitialBoundsSize;
                    // バウンディングボックスの重なりを防ぐ
                    nowPos -= nextSize.x / 2f;
                }
            }
        }

        /// <summary>
        /// Leaves the boss where it is and packs the enemies listed before it on its +X side,
        /// nearest first, and those listed after it on its -X side, each edge to edge. Example: a
        /// boss at x = 0 with width 4 between A (width 2) and C (width 2) puts A at x = 3 and C at
        /// x = -3.
        /// </summary>
        private static void ArrangeEnemyBossStrideMode(ArrayList validEnemys, int bossIndex)
        {
            if (bossIndex == -1)
            {
                CodexUtil.ELog("BossNotFound");
                ArrangeEnemyNormalMode(validEnemys);
                return;
            }

            var bossEnemy = validEnemys[bossIndex] as GameObject;
            var bossSize = bossEnemy.GetComponent<GuardianController>().MyInitialBoundsSize;

            float bossMyWidth = bossSize.x;
            float nowPos = bossEnemy.transform.position.x + bossMyWidth / 2;

            // Max keeps the start at 0 when the boss is first in the list; that start equals
            // bossIndex, and the continue below skips it, so the loop places nothing.
            for (int i = System.Math.Max(bossIndex - 1, 0); i >= 0; i--)
            {
                // エネミー配列検索開始インデックスがBossIndex以下だった場合の対応
                if (i == bossIndex) { continue; }

                var enemy = validEnemys[i] as GameObject;
                Vector3 size = enemy.GetComponent<GuardianController>().MyInitialBoundsSize;

                nowPos += size.x / 2f;
                enemy.transform.position = new Vector3(nowPos, enemy.transform.position.y, enemy.transform.position.z);
                nowPos += size.x / 2f;
            }

            // Restarts from the boss's left edge for the enemies listed after it; Min does the
            // same job as Max above when the boss is last in the list.
            nowPos = bossEnemy.transform.position.x - bossMyWidth / 2;
            for (int i = System.Math.Min(bossIndex + 1, validEnemys.Count - 1); i <= validEnemys.Count - 1; i++)
            {
                // エネミー配列検索開始インデックスがBossIndexを超えていた場合の対応
                if (i == bossIndex) { continue; }

                var enemy = validEnemys[i] as GameObject;
                var size = enemy.GetComponent<GuardianController>().MyInitialBoundsSize;

                nowPos -= size.x / 2f;
                enemy.transform.position = new Vector3(nowPos, enemy.transform.position.y, enemy.transform.position.z);
                nowPos -= size.x / 2f;
            }
        }

        /// <summary>
        /// Returns true only if two diagonal corner points, both on the box's +Z face, project
        /// inside the screen: the top right one, raised by HpGaugeHeightOffset, and the bottom left
        /// one. The other corners are not tested.
        /// </summary>
        public static bool IsObjectInCamera(Camera camera, Bounds bounds)
        {
            Vector3 topRightPos = bounds.center + new Vector3(bounds.extents.x, bounds.extents.y + HpGaugeHeightOffset, bounds.extents.z);
            Vector3 lowerLeftPos = bounds.center + new Vector3(-bounds.extents.x, -bounds.extents.y, bounds.extents.z);

            if (IsInCamera(camera, topRightPos) && IsInCamera(camera, lowerLeftPos))
            {
                return true;
            }

            return false;
        }

        // 指定したワールド座標が画面内に映っているか
        private static bool IsInCamera(Camera camera, Vector3 vWorldPos)
        {
            camera.aspect = (float)Screen.width / (float)Screen.height;

            // カメラの後ろ側にある
            if (camera.WorldToViewportPoint(vWorldPos).z < 0f)
            {
                camera.ResetAspect();
                return false;
            }

            var screenPos = camera.WorldToScreenPoint(vWorldPos);
            // The pixel test is inclusive, so a point lying exactly on a screen edge still counts
            // as visible.
            if (screenPos.x < 0f || screenPos.x > Screen.width || screenPos.y < 0f || screenPos.y > Screen.height)
            {
                camera.ResetAspect();
                return false;
            }

            camera.ResetAspect();
            return true;
        }

        /// <summary>
        /// Moves every valid enemy to the Z of the boss taken from the unfiltered array and keeps
        /// their X and Y. Invalid arguments log an error and leave all positions untouched.
        /// </summary>
        public static void SetEnemyAppearZcoordDistanceBossStride(GameObject[] newEnemys, Camera camera, int bossIndex)
        {
            if (newEnemys == null || camera == null || bossIndex < 0 || bossIndex >= newEnemys.Length)
            {
                CodexUtil.ELog("Error");
                return;
            }

            // 有効対象を取得
            var validEnemys = new System.Collections.ArrayList();
            BattleStageUtils.GetValidEnemys(newEnemys, ref validEnemys);

            float enemyDistanceMargin; // 敵の配置Z座標

            // Z距離の取得
            enemyDistanceMargin = newEnemys[bossIndex].transform.position.z;

            // 配置 通常の敵配置と同じ座標にはいるように設定
            foreach (GameObject stride in validEnemys)
            {
                stride.transform.position = new Vector3(stride.transform.position.x, stride.transform.position.y, enemyDistanceMargin);
            }
        }
        /// <summary>
        /// Pushes all valid enemies to a common Z that keeps them in view, then enforces a minimum
        /// distance from the camera. With a boss, the camera is first tilted, and sometimes raised,
        /// to match the boss-battle framing, and its original pose is restored at the end.
        /// </summary>
        public static void SetEnemyApperZcoordDistance(GameObject[] newEnemys, Camera camera, int bossIndex)
        {
            if (newEnemys == null || camera == null)
            {
                CodexUtil.ELog("NullError");
                return; // 更新すべき対象がいなかった  
            }

            // Any value other than -1 counts as a boss battle, so bossIndex must then be a valid
            // index into newEnemys.
            bool isBossStride = bossIndex != -1;

            // エネミーの配置を行う
            float zDistance = 0; // 敵の配置距離

            // 扱いやすいように一度リストに変換
            var eList = new ArrayList();
            BattleStageUtils.GetValidEnemys(newEnemys, ref eList);

            // 編集前の配置を保存しておく
            var paraPositions = new Vector3[eList.Count];
            int paraIndex = 0;
            foreach (GameObject enemy in eList)
            {
                paraPositions[paraIndex++] = enemy.transform.position;
            }

            // エネミーをカメラから画角に入るまで距離を開ける
            var cameraPos = camera.transform.position;
            var cameraRotate = camera.transform.rotation;


            // ボス戦ではカメラの角度に合わせて検証を行う
            if (isBossStride)
            {
                // Small bosses keep a pitch of 0, Middle uses the middle look-up pitch, and Large
                // and ExtraLarge use the larger pitch and also raise the camera to
                // LookUpBossCameraYPos. Any other size throws ArgumentOutOfRangeException.
                var bossObj = newEnemys[bossIndex];
                // 仰角設定                
                bool reflectedBossCameraY = false;
                float lookAngle = 0f;

                var sizeInfo = ScreenGuardianCamera.GetGuardianSizeInfo(bossObj);
                switch (sizeInfo.size)
                {
                    case GuardianSize.Small:
                        break;
                    case GuardianSize.Middle:
                        lookAngle = BattleMainCamera.LookUpBossCameraXAngleMiddle;
                        break;
                    case GuardianSize.Large:
                    case GuardianSize.ExtraLarge:
                        lookAngle = BattleMainCamera.LookUpBossCameraXAngleLargeAndOver;
                        reflectedBossCameraY = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }


                if (reflectedBossCameraY)
                {
                    camera.transform.position = new Vector3(cameraPos.x, BattleMainCamera.LookUpBossCameraYPos, cameraPos.z);
                }
                // Yaw 180 makes the camera face -Z, the side where the enemies are placed.
                camera.transform.rotation = Quaternion.Euler(lookAngle, 180f, 0f);
            }

            // 指定Zより遠ざけながら調整かけている　-25がリミット
            while (zDistance > EnemyAppearMaxZDistance)
            {
                // 遠ざける
                foreach (GameObject enemy in eList)
                {
                    // Every enemy gets the same Z, camera Z plus the current offset, and keeps its
                    // X and Y. The offsets tried are 0, -0.5, -1 and so on; the loop ends at the
                    // first offset where every collider passes IsObjectInCamera.
                    float pos = camera.gameObject.transform.position.z + zDistance;
                    enemy.transform.position = new Vector3(
                       enemy.transform.position.x,
                       enemy.transform.position.y,
                       pos
                   );
                }

                // すべて画角に入ったかチェックしている
                bool isOutCameraEnemyNotFound = true;
                foreach (GameObject enemy in eList) // eList=敵のGameobject
                {
                    var bounds = enemy.GetComponent<Collider>().bounds;
                    if (!BattleStageUtils.IsObjectInCamera(camera, bounds))
                    {
                        isOutCameraEnemyNotFound = false;
                        break;
                    }
                }

                if (isOutCameraEnemyNotFound)
                {
                    break; // 画角に収まった
                }

                // If no offset fits, the last one placed is -24.5: the offset then drops to -25
                // and the loop condition ends the search with the enemies still at -24.5.
                zDistance -= 0.5f;
            }

            // 画角内に近づけすぎないため、近すぎる人を近づく人全員をあわせて補正かける
            float minOffSetDistance = 0f; // カメラと指定した距離がどれほど離れているか
            if (isBossStride)
            {
                var bossEnemy = newEnemys[bossIndex];
                minOffSetDistance = BattleStageUtils.GetCamToEnemyMinDistanceBossBattle(bossEnemy.GetComponent<EnemyGuardianController>().GuardianId);
            }
            else
            {
                minOffSetDistance = CamToEnemyMinDistanceZakoBattle;
            }
            foreach (GameObject enemy in eList)
            {
                Vector3 pos = enemy.transform.position;
                // Example: in a normal battle with the camera at z = 0, enemies that fit at z =
                // -10 are moved back to z = -16.5. Enemies that are already farther away are left
                // where they are.
                if (Math.Abs(pos.z - camera.transform.position.z) < minOffSetDistance)
                {
                    pos.z = camera.transform.position.z - minOffSetDistance;
                    enemy.transform.position = pos;
                }
            }

            // カメラは元の位置に戻す
            camera.transform.position = cameraPos;
            // Together with the line above, puts back the camera pose saved before the boss tilt,
            // so the tilt only affected the fitting test.
            camera.transform.rotation = cameraRotate;
        }

        // どのオブジェクトが残っているのかを見ている配列をもとに調整を行う
        private static void GetOutSideEnemyIndex(ArrayList validEnemys, ref int leftEndIndex, ref int rightEndIndex)
        {
            leftEndIndex = rightEndIndex = -1;
            if (validEnemys == null || validEnemys.Count <= 0)
            {
                CodexUtil.WLog("OutSideEnemyIndexError.");
                return;
            }

            for (int index = 0; index < validEnemys.Count; index++)
            {
                var enemy = validEnemys[index] as GameObject;
                // activeSelf reads the object's own active flag, so an enemy whose parent is
                // inactive still counts.
                if (!enemy.activeSelf) { continue; }

                // 左端の番号を取る
                if (leftEndIndex == -1) { leftEndIndex = index; }

                // 右端の番号を取る
                if (index > rightEndIndex) { rightEndIndex = index; }
            }
        }

        // Colliderを持つGameObjectだけを集める.
        public static void GetValidEnemys(GameObject[] enemyObjects, ref ArrayList validEnemys)
        {
            if (enemyObjects == null || validEnemys == null) { return; }
            validEnemys.Clear();

            foreach (GameObject enemy in enemyObjects)
            {
                if (enemy == null)
                {
                    continue;
                }

                var collider = enemy.GetComponent<Collider>();
                if (collider == null)
                {
                    CodexUtil.WLog("colliderNotFound." + enemy.name);
                    continue;
                }

                validEnemys.Add(enemy);
            }
        }

        /// <summary>
        /// Returns a new list with only the entries whose own active flag is set, in the same
        /// order; the input list is not changed.
        /// </summary>
        public static ArrayList CreateValidActiveEnemysList(ArrayList validEnemys)
        {
            var validActiveEnemys = new ArrayList();
            foreach (var enemy in validEnemys)
            {
                if (((GameObject)enemy).activeSelf)
                {
                    validActiveEnemys.Add(enemy);
                }
            }

            return validActiveEnemys;
        }

        /// <summary>
        /// Starts tweens that set the camera's pitch, yaw and height, and returns true when the new
        /// yaw differs at all from the stored CameraRotationAngle.y. It returns false on null
        /// arguments or when bossIndex is too large. bossIndex is -1 for no boss; any other value
        /// must be a valid index.
        /// </summary>
        public static bool ArrangeCamera(GameObject[] enemyObjects, BattleMainCamera camera, float cameraMoveTime, int bossIndex)
        {
            bool isCameraMove = false;
            if (enemyObjects == null || camera == null) { return isCameraMove; }

            if (bossIndex >= enemyObjects.Length)
            {
                CodexUtil.ELog("bossIndexError");
                return isCameraMove;
            }

            ArrayList validEnemys = new ArrayList();
            BattleStageUtils.GetValidEnemys(enemyObjects, ref validEnemys); // 作業対象の取得
            // Filtered-out entries are only logged; the method goes on with the valid ones.
            if (enemyObjects.Length != validEnemys.Count) { CodexUtil.WLog("InvalidEnemyObject"); }

            var validActiveEnemys = CreateValidActiveEnemysList(validEnemys);
            // 全滅済みかあるいは一部生存しているか
            var isAlreadyDestoryedSomeone = validEnemys.Count != validActiveEnemys.Count;

            // Starts from the camera's default pitch and height; the boss size switch below may
            // raise both, following the same rules as SetEnemyApperZcoordDistance.
            var cameraAngleX = camera.DefaultRotationAngle.x;
            var cameraYPos = camera.GetDefaultCameraPos().y;

            // 少し持ち上げる
            if (bossIndex != -1)
            {
                var enemyObj = enemyObjects[bossIndex].GetComponent<GuardianController>();

                var sizeInfo = ScreenGuardianCamera.GetGuardianSizeInfo(enemyObj.gameObject);
                switch (sizeInfo.size)
                {
                    case GuardianSize.Small:
                        break;
                    case GuardianSize.Middle:
                        cameraAngleX = BattleMainCamera.LookUpBossCameraXAngleMiddle;
                        break;
                    case GuardianSize.Large:
                    case GuardianSize.ExtraLarge:
                        cameraAngleX = BattleMainCamera.LookUpBossCameraXAngleLargeAndOver;
                        cameraYPos = BattleMainCamera.LookUpBossCameraYPos;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            const float cameraSetX = 0;

            // A state other than Invalid means at least one enemy is still active, so the centroid
            // below never divides by zero.
            RemainedEnemyState remainedEnemyState = GetRemainedEnemyState(validEnemys);
            if (remainedEnemyState != RemainedEnemyState.Invalid)
            {
                // カメラを移動する
                Vector3 targetPos = GetValidActiveEnemysCenter(validActiveEnemys);
                // The direction is flattened to the XZ plane, so only yaw is computed.
                // Vector3.Angle returns an unsigned value from 0 to 180, and the side decides the
                // sign.
                Vector3 toTargetDir = targetPos - camera.transform.position;
                toTargetDir.y = 0f;
                toTargetDir.Normalize();

                // Example: camera at the origin and survivor centroid at (-3, y, -3) give a 45°
                // angle from Vector3.back; LeftSide turns that into -45, which is added to the
                // default yaw.
                float targetAngle = (remainedEnemyState == RemainedEnemyState.RightSide) ? Vector3.Angle(Vector3.back, toTargetDir) : -Vector3.Angle(Vector3.back, toTargetDir);
                float cameraSetY = camera.DefaultRotationAngle.y + targetAngle;

                // CameraRotationAngleは初めはデフォルトの値、戻してあげる時にStage側の回転がカメラに影響が出たので、
                // CameraRotationAngleだけだと誤差が発生するかもしれない
                // そこで少しブレがあった場合、カメラが動くようにする
                isCameraMove = Mathf.Abs(cameraSetY - camera.CameraRotationAngle.y) > 0f;
                // Stores the target angles in CameraRotationAngle, which CancelLookAtEnemy later
                // rotates back to, and then starts the rotation tween.
                camera.CameraRotationAngle = new Vector3(cameraAngleX, cameraSetY, camera.CameraRotationAngle.z);
                iTween.RotateTo(camera.gameObject, camera.CameraRotationAngle, cameraMoveTime);
            }
            else
            {
                float diffCameraY = camera.DefaultRotationAngle.y;
                // CameraRotationAngleは初めはデフォルトの値、戻してあげる時にStage側の回転がカメラに影響が出たので、
                // CameraRotationAngleだけだと誤差が発生するかもしれない
                // そこで少しブレがあった場合、カメラが動くようにする
                isCameraMove = Mathf.Abs(diffCameraY - camera.CameraRotationAngle.y) > 0f;

                camera.CameraRotationAngle = new Vector3(cameraAngleX, diffCameraY, camera.CameraRotationAngle.z);
                iTween.RotateTo(camera.gameObject, camera.CameraRotationAngle, cameraMoveTime);
            }

            var camZPos = camera.transform.position.z;

            // The move runs alongside the rotation tween: X always returns to 0, Y follows the
            // boss rule and Z stays where it is.
            var dest = new Vector3(cameraSetX, cameraYPos, camZPos);
            iTween.MoveTo(camera.gameObject, dest, cameraMoveTime);

            return isCameraMove;
        }

        public static RemainedEnemyState GetRemainedEnemyState(ArrayList validEnemys)
        {
            // Returns a side only when a party of at least three has one or two survivors that
            // include an end of the list and lie next to each other.
            var validActiveEnemys = CreateValidActiveEnemysList(validEnemys);
            // 倒しているかどうか
            if (validActiveEnemys.Count > 2) { return RemainedEnemyState.Invalid; } // 3人以上残っていたら普通にやる
            // Examples with five enemies: survivors 0 and 1 give LeftSide, 3 and 4 give RightSide,
            // 0 and 4 give Invalid (not adjacent), and 2 alone gives Invalid (no end).
            if (validEnemys.Count < 3) { return RemainedEnemyState.Invalid; }  // 3人未満のパーティは適正ではない処理

            int outSideLeftEnemyIndex = 0;
            int outSideRightEnemyIndex = 0;
            BattleStageUtils.GetOutSideEnemyIndex(validEnemys, ref outSideLeftEnemyIndex, ref outSideRightEnemyIndex); // エネミーindex全探査

            // 左端も右端も残っていない場合は対象外
            if (outSideLeftEnemyIndex != 0 && outSideRightEnemyIndex < validEnemys.Count - 1)
            {
                // This also covers the case with no survivors, where both indices are -1.
                return RemainedEnemyState.Invalid;
            }

            if (Mathf.Abs(outSideLeftEnemyIndex - outSideRightEnemyIndex) > 1) { return RemainedEnemyState.Invalid; }
            // A single survivor at index 0 gives LeftSide, and one at the last index gives
            // RightSide.
            return (outSideLeftEnemyIndex == 0) ? RemainedEnemyState.LeftSide : RemainedEnemyState.RightSide;
        }

        /// <summary>
        /// Tweens the camera over a fixed 1 second back to its default X and Y, keeping its current
        /// Z.
        /// </summary>
        public static void RestoreCameraXYPos(BattleMainCamera camera, int bossIndex)
        {
            if (camera == null) { return; }

            var defaultCameraPos = camera.GetDefaultCameraPos();
            var dest = new Vector3(defaultCameraPos.x, defaultCameraPos.y, camera.transform.position.z);
            // 下に下げる
            iTween.MoveTo(camera.gameObject, dest, 1f);
        }

        /// <summary>
        /// Returns the mean world position of the given objects. ArrangeCamera calls it only when
        /// at least one enemy is active.
        /// </summary>
        public static Vector3 GetValidActiveEnemysCenter(ArrayList validActiveEnemys)
        {
            Vector3 center = Vector3.zero;
            foreach (GameObject enemyObj in validActiveEnemys)
            {
                center += enemyObj.transform.position;
            }

            return center / validActiveEnemys.Count;
        }

        /// <summary>
        /// Returns true when the tallest initial bounds height is at least three times the
        /// smallest. min starts at -1, and any value of 0 or below is replaced by the next height.
        /// Example: heights 1 and 4 give 4 / 1 = 4, which is true.
        /// </summary>
        private static bool IsCameraAngleUp(ArrayList validEnemys)
        {
            float min = -1;
            float max = 0;
            foreach (GameObject enemyObj in validEnemys)
            {
                var selfController = enemyObj.GetComponent<GuardianController>();
                Vector3 size = selfController.MyInitialBoundsSize;
                max = Mathf.Max(max, size.y);
                if (min <= 0)
                {
                    min = size.y;
                }
                else
                {
                    min = Mathf.Min(min, size.y);
                }
            }

            return max / min >= 3f;
        }



        //
        // エネミー側のカメラ注視処理
        //
        public static void LookAtEnemy(GameObject[] enemyObjects, int targetIndex, Camera camera, float delay, float span, iTween.EaseType easeType)
        {
            if (enemyObjects == null || camera == null || targetIndex < 0 || targetIndex >= enemyObjects.Length) { return; }
            
            var lookTargetObj = enemyObjects[targetIndex];

            LookAtGuardian(lookTargetObj, delay, span, camera, NullPartsType.Face, easeType);

        }

        /// <summary>
        /// カメラを生成対象に注視させる.
        /// </summary>
        /// <param name="guardian">生成対象</param>
        /// <param name="delay">遅延</param>
        /// <param name="span">注視させる速度</param>
        /// <param name="cam"></param>
        /// <param name="partsType"></param>
        /// <param name="easeType"></param>
        public static void LookAtGuardian(GameObject guardian, float delay, float span, Camera cam, NullPartsType partsType, iTween.EaseType easeType)
        {
            GameObject parts = null;
            parts = GetNullPartsObject(guardian, partsType);

            if (parts != null)
            {
                Observable.Timer(TimeSpan.FromSeconds(delay))
                    .Subscribe(_ =>
                    {
                        // NOTE: ここで画角内に収めてるけども、あんまり綺麗な方法ではないだろう
                        iTween.LookTo(cam.gameObject, iTween.Hash(
                            "time", span,
                            "looktarget", parts.transform.position,
                            "easetype", easeType
                        ));
                    })
                    .AddTo(cam.gameObject);
            }
            else
            {
                CodexUtil.WLog("LookAtGuardianError");
            }
        }

        /// <summary>
        /// 注視したカメラを戻す
        /// </summary>
        /// <param name="enemyObjects">オブジェクト</param>
        /// <param name="targetIndex">エネミーの番号</param>
        /// <param name="camera">カメラ</param>
        /// <param name="returnSpan">カメラを戻す移動する速度</param>
        /// <param name="bossIndex"></param>
        /// <param name="easeType">イージングタイプ</param>
        public static void CancelLookAtEnemy(GameObject[] enemyObjects, int targetIndex, BattleMainCamera camera, float returnSpan, int bossIndex, iTween.EaseType easeType)
        {
            if (enemyObjects == null || camera == null || targetIndex < 0 || targetIndex >= enemyObjects.Length) { return; }

            iTween.RotateTo(
                camera.gameObject,
                camera.CameraRotationAngle,
                returnSpan);

        }

        /// <summary>
        /// Turns each non-null enemy toward a point 3 units on +Z from the camera. The target's Y
        /// is set to each enemy's own height, so the turn stays horizontal.
        /// </summary>
        public static void EnemyLookAtCamera(GameObject[] enemyObjects, Camera camera)
        {
            if (enemyObjects == null || camera == null) { return; }

            var camPos = camera.transform.position;
            camPos.z += CameraLookAtOffSet; // カメラより見えない所へ移動

            foreach (GameObject enemy in enemyObjects)
            {
                if (enemy == null) { continue; }

                // 高さを合わせる
                camPos.y = enemy.transform.position.y;
                iTween.LookTo(enemy, camPos, EnemyLookAtCameraTime);
            }
        }

        /// <summary>
        /// Single-object version of EnemyLookAtCamera that takes the caller's duration.
        /// </summary>
        public static void LookAtCamera(GameObject go, Camera camera, float lookSpan)
        {
            if (go == null || camera == null) { return; }

            var camPos = camera.transform.position;
            camPos.z += CameraLookAtOffSet;
            camPos.y = go.transform.position.y;
            iTween.LookTo(go, camPos, lookSpan);
        }

        /// <summary>
        /// Returns, through the ref argument, the first Transform named gameObjectName among go and
        /// its active descendants, or null. On a null object or an empty name it returns before the
        /// ref is reset, so the caller's value is left unchanged.
        /// </summary>
        public static void SearchChildGameObject(GameObject go, string gameObjectName, ref GameObject childGameObject)
        {
            if (go == null || string.IsNullOrEmpty(gameObjectName)) { return; }

            childGameObject = null;
            var allTransList = go.GetComponentsInChildren<Transform>();
            Transform tr = null;
            foreach (var trans in allTransList)
            {
                if (trans.name != gameObjectName) { continue; }

                tr = trans;
                childGameObject = tr.gameObject;
                break;
            }
        }

        /// <summary>
        /// ワールド座標からcanvas座標への変換比率の取得.
        /// </summary>
        /// <param name="canvasScaler">UIを扱う上で必要なScaler（UI全体のスケーラ）</param>
        /// <returns>ワールド座標をcanvas座標へ変換する場合の比率</returns>
        public static float GetCanvasScaleRatio(CanvasScaler canvasScaler)
        {
            float widthScaleRatio = (1f - canvasScaler.matchWidthOrHeight);
            float heightScaleRatio = canvasScaler.matchWidthOrHeight;

            return canvasScaler.referenceResolution.x * widthScaleRatio / Screen.width
                + canvasScaler.referenceResolution.y * heightScaleRatio / Screen.height;
        }

        /// <summary>
        /// Scales a screen-pixel projection into canvas units and drops Z, so the result is
        /// measured from the bottom left of the screen. It returns zero when the camera or the
        /// scaler is null.
        /// </summary>
        public static Vector2 GetWorldToScreenPosition(Camera camera, CanvasScaler canvasScaler, Vector3 worldPos)
        {
            Vector2 contentAnchoredPos = Vector2.zero; // 座標変換後UI

            if (canvasScaler == null || camera == null) { return contentAnchoredPos; }
            var screenPos = camera.WorldToScreenPoint(worldPos);
            float scaleRatio = GetCanvasScaleRatio(canvasScaler);

            screenPos *= scaleRatio;
            contentAnchoredPos.x = screenPos.x;
            contentAnchoredPos.y = screenPos.y;

            return contentAnchoredPos;
        }

        /// <summary>
        /// Looks up the marker name for the type and searches go's hierarchy for it; it returns
        /// null when the type is not mapped or no child has that name.
        /// </summary>
        public static GameObject GetNullPartsObject(GameObject go, NullPartsType type)
        {
            GameObject nullPartsObject = null;

            string nullName = string.Empty;
            if (!NullPartsDic.TryGetValue(type, out nullName))
            {
                CodexUtil.ELog("NullPartsNotFound " + go.name + " " + type);
                return null;
            }

            BattleStageUtils.SearchChildGameObject(go, nullName, ref nullPartsObject);
            return nullPartsObject;
        }

        /// <summary>
        /// Writes the marker's world position into worldPos and returns true; on failure it returns
        /// false and leaves worldPos unchanged.
        /// </summary>
        public static bool GetGuardiansWorldPosition(GameObject go, NullPartsType type, ref Vector3 worldPos)
        {
            Vector3 setPos = Vector3.zero;
            bool isSuccess = false; // 取得が成功したか否か

            GameObject nullPartsObject = null;
            switch (type)
            {
                case NullPartsType.Head:
                    nullPartsObject = BattleStageUtils.GetNullPartsObject(go, NullPartsType.Foot);
                    // Head is taken as the Foot marker plus the guardian's initial bounds height,
                    // not from a Head marker.
                    setPos.y += go.GetComponent<GuardianController>().MyInitialBoundsSize.y; // 頭の位置は足から高さ分を足して求める
                    break;
                default:
                    nullPartsObject = BattleStageUtils.GetNullPartsObject(go, type);
                    break;
            }

            if (nullPartsObject == null)
            {
                isSuccess = false;
            }
            else
            {
                worldPos = nullPartsObject.transform.position + setPos;
                isSuccess = true;
            }

            return isSuccess;
        }

        /// <summary>
        /// 指定したオブジェクトのレイヤーを変更する.
        /// </summary>
        /// <param name="go">指定したオブジェクト</param>
        /// <param name="layerName">変更したいレイヤー名</param>
        public static void ChangeGameObjectLayer(GameObject go, string layerName)
        {
            if (go == null || string.IsNullOrEmpty(layerName))
            {
                CodexUtil.WLog("ChangeGameObjectLayerError:" + layerName);
                return;
            }

            int layer = LayerMask.NameToLayer(layerName);
            go.layer = layer;
            var tr = go.GetComponentsInChildren<Transform>(true);
            foreach (var child in tr)
            {
                child.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// フレーム数を秒数に変更する
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="isFrameRate30"></param>
        /// <returns></returns>
        public static float FrameToSecond(int frame, bool isFrameRate30)
        {
            float rate = isFrameRate30 ? 30 : 60;
            return frame / rate;
        }

        /// <summary>
        /// 指定したオブジェクト下のAnimationClipにUnityEngine.Objectをアタッチする
        /// </summary>
        /// <param name="go"></param>
        /// <param name="obj"></param>
        public static void AttachAnimationEventObject(GameObject go, Object obj)
        {
            if (go == null || obj == null) { return; }
            var animator = go.GetComponent<Animator>();

            if (animator == null || animator.runtimeAnimatorController == null) { return; }

            var animClips = animator.runtimeAnimatorController.animationClips;
            foreach (var clip in animClips)
            {
                foreach (var animEvent in clip.events)
                {
                    animEvent.objectReferenceParameter = obj;
                }
            }
        }




        /// <summary>
        /// Selects the multiplier ChangeMotionSpeedType applies: 1, SlowMotionSpeed or 0.
        /// </summary>
        public enum MotionSpeedType
        {
            Normal, // 通常　スピードを戻す  
            SlowMotion, // スロー
            Stop, // 静止
        }

        /// <summary>
        /// Applies the chosen speed to every active guardian in both arrays except those whose
        /// FreezeEnable is set. Both arrays and their entries must be non-null, and each active
        /// entry must have a GuardianController.
        /// </summary>
        public static void ChangeMotionSpeedType(GameObject[] players, GameObject[] enemys, MotionSpeedType speedType)
        {
            float setSpeed = 0f;
            switch (speedType)
            {
                case MotionSpeedType.Normal:
                    setSpeed = 1f;
                    break;
                case MotionSpeedType.SlowMotion:
                    setSpeed = SlowMotionSpeed;
                    break;
                case MotionSpeedType.Stop:
                    setSpeed = 0f;
                    break;
            }

            foreach (GameObject player in players)
            {
                if (player.activeSelf)
                {
                    var playerController = player.GetComponent<GuardianController>();

                    if (playerController.FreezeEnable) { continue; }

                    playerController.ChangeMotionSpeed(setSpeed);
                }
            }

            foreach (GameObject enemy in enemys)
            {
                if (enemy.activeSelf)
                {
                    var enemyController = enemy.GetComponent<GuardianController>();
                    if (enemyController.FreezeEnable) { continue; }
                    enemyController.ChangeMotionSpeed(setSpeed);
                }
            }
        }

        /// <summary>
        /// Returns go and all of its descendants as GameObjects, including inactive ones only when
        /// includeInactive is true.
        /// </summary>
        public static GameObject[] GetChildrens(GameObject go, bool includeInactive)
        {
            var transforms = go.GetComponentsInChildren<Transform>(includeInactive);
            GameObject[] resultGo = new GameObject[transforms.Length];
            for (int i = 0; i < transforms.Length; i++)
            {
                resultGo[i] = transforms[i].gameObject;
            }

            return resultGo;
        }

        /// <summary>
        /// 0から指定した範囲内で乱数を作成する.
        /// </summary>
        /// <param name="range">乱数の範囲</param>
        /// <returns>指定した乱数を返す</returns>
        public static Vector3 CreateRandomRangePos(float range)
        {
            Vector3 pos = Vector3.zero;
            pos.x = UnityEngine.Random.Range(-range, range);
            pos.y = UnityEngine.Random.Range(-range, range);
            pos.z = UnityEngine.Random.Range(-range, range);

            return pos;
        }

        /// <summary>
        /// Shake機能
        /// </summary>
        /// <returns>The shake.</returns>
        /// <param name="obj">Object.</param>
        public static IEnumerator PlayShake(GameObject obj, Shake.ShakeType shakeType, float shakeTime)
        {

            var groundCamera = BattlePlayer.Instance.Controller3D.BattleCamera;
            Vector3 startCamPos = groundCamera.transform.position;
            Quaternion startCamRot = Quaternion.Euler(
                groundCamera.CameraRotationAngle.x,
                groundCamera.CameraRotationAngle.y,
                groundCamera.CameraRotationAngle.z);

            var shake = obj.GetComponent<Shake>();

            if (shakeType == Shake.ShakeType.tender)
            {
                float decay = 3.525e-05f;
                float intensity = 0.0008f;
                float intensityLimit = 0.015f;

                shake.StartShake(intensity, decay, intensityLimit, true, startCamPos, startCamRot);
            }
            else
            {
                shake.StartShake(shakeType, startCamPos, startCamRot);
            }

            yield return new WaitForSeconds(shakeTime);

            shake.StopShake();
        }


        /// <summary>
        /// 耐性計算を行う
        /// </summary>
        /// <param name="AbiltyId"></param>
        /// <param name="GuardianId"></param>
        /// <param name="isPlayer"></param>
        /// <returns></returns>
        public static int ElementResistant(int AbiltyId, int GuardianId, bool isPlayer)
        {
            int ret = 0;// 威力補正値
            int attackElement = DATAPOOL.ROOT.Abilities[AbiltyId.ToString()].element;// 使用したアビリティ属性
            int damageRatio = 0;

            if (!isPlayer)
            {
                // 敵の場合
                damageRatio =
                    DATAPOOL.ROOT.EnemyGuardians[GuardianId.ToString()].atkmagnify[attackElement];

            }
            else
            {
                // 味方の場合
                damageRatio =
                    DATAPOOL.ROOT.PlayerGuardians[GuardianId.ToString()].atkmagnify[attackElement];
            }

            if (damageRatio < 100)
            {
                ret = 4;
            }
            else if (damageRatio > 100)
            {
                ret = 3;
            }
            return ret;
        }

        /// <summary>
        /// Does the same as ChangeGameObjectLayer but collects objects through GetChildrens, which
        /// already includes go. The loop variable holds GameObjects despite its name.
        /// </summary>
        public static void SetGameObjectLayer(GameObject go, string layerName)
        {
            if (go == null || string.IsNullOrEmpty(layerName))
            {
                CodexUtil.ELog("SetGameObjectLayerError");
                return;
            }

            var all = GetChildrens(go, true);
            foreach (var transform in all)
            {
                transform.layer = LayerMask.NameToLayer(layerName);
            }

            go.layer = LayerMask.NameToLayer(layerName);
        }

        /// <summary>
        /// アニメーションが終わったタイミングでobserverの内容を呼び出します。
        /// ※Animatorコンポーネントがついてることを認識してください。
        /// </summary>
        /// <param name="animator"></param>
        /// <param name="onAnimatinEnd"></param>
        public static void SetAnimationEndObserver(Animator animator, System.Action onAnimatinEnd)
        {
            if (animator == null)
            {
                CodexUtil.WLog("SetAnimationEndObserverIsNull");
                onAnimatinEnd();
                return;
            }

            Observable.FromCoroutine(() => BattleStageUtils.CheckAnimationEnd(animator, onAnimatinEnd))
                     .Subscribe()
                     .AddTo(animator.gameObject);
        }

        /// <summary>
        /// Polls once per frame until the current state on the given layer reaches a normalizedTime
        /// of 1, meaning one full play, and then calls the callback once.
        /// </summary>
        private static IEnumerator CheckAnimationEnd(Animator animator,
            System.Action onAnimatinEnd, int layerIndex = 0)
        {
            while (animator.GetCurrentAnimatorStateInfo(layerIndex).normalizedTime < 1f)
            {
                yield return null;
            }

            onAnimatinEnd();
        }

    }
}
