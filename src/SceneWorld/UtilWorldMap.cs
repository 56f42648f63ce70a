/*
 * Decides which world fields and connections are available. A visible field is enabled when it is
 * owned, or when every field it needs is owned. A field is owned when its data marks it as the
 * user's, or when the user data records a win on it. Connections are kept only when both ends are
 * enabled fields.
 */
using System.Collections.Generic;
using Game;

namespace SceneWorld
{
    // マップ用のユーティリティクラス.
    public class UtilWorldMap
    {
        // 遊べるエリアの一覧.
        public static List<AppDataWorldField> GetEnableFieldList(AppDataWorld appDataWorld)
        {
            List<AppDataWorldField> enableFieldList = new List<AppDataWorldField>();
            var visibleFieldList = appDataWorld.GetVisibleFieldList();
            foreach (var field in visibleFieldList)
            {
                // An owned field is added without checking its needed fields.
                if (CheckMyField(field.Id))
                {// 表示かつ自軍なら登録.
                    enableFieldList.Add(field);
                }
                else if(CheckNeedField(field.Id))
                {
                    enableFieldList.Add(field);
                }
            }
            return enableFieldList;
        }

        // 自軍のフィールドかどうか.
        public static bool CheckMyField(string fieldId)
        {
            var field = Holder.AppDataWorld.FindFieldFromId(fieldId);
            // A field assigned to the user in the data counts as owned without any win.
            if (field.Player == UserDataStageState.PlayerUser)
            {// プレイヤーの領地なら確定で自軍.
                return true;
            }

            // ユーザーデータから判断.
            var userDataField = Holder.UserData.Global.GetField(field.Id);
            // No user data for the field means it is not won yet.
            if (userDataField != null && userDataField.IsWin)
            {// 勝利しているなら自軍.
                return true;
            }
            return false;
        }

        // 表示に必要なフィールドがそろっているかどうか.
        public static bool CheckNeedField(string fieldId)
        {
            var field = Holder.AppDataWorld.FindFieldFromId(fieldId);
            // An empty NeedField list returns true, so a visible field with no prerequisites is
            // always enabled.
            foreach (var needField in field.NeedField)
            {
                if (!CheckMyField(needField))
                {
                    return false;
                }
            }
            return true;
        }

        // 指定可能なエリアの接続先の一覧.
        public static List<AppDataWorldConnection> GetEnableConnectionList(List<AppDataWorldField> enableField)
        {
            List<AppDataWorldConnection> enableConnection = new List<AppDataWorldConnection>();
            // A connection is kept only when both ends are in the list of enabled fields passed in.
            foreach (var connection in Holder.AppDataWorld.Connection)
            {
                // Both ends are matched against the ids of the enabled list passed in, not against
                // every field.
                bool connection1 = enableField.Exists(field => field.Id == connection.Pos[0]);
                bool connection2 = enableField.Exists(field => field.Id == connection.Pos[1]);

                if (connection1 && connection2)
                {// 双方ともが遊べるエリアの場合のみ.
                    enableConnection.Add(connection);
                }
            }
            return enableConnection;
        }
    }
}
