/*
 * Error-control levels saying how Windows reacts when a service fails to start; they fill the
 * errorControl field of Query_Service_Config.
 */
using System;
using System.ServiceProcess;
using System.Security.Permissions;

namespace Com.ScmUtil
{
    [Serializable()]
    public enum ServiceErrorControlType
    {
        /// <summary>エラー無視</summary>
        Ignore = 0x00000000,

        /// <summary>エラーを無視しつつ警告</summary>
        Normal = 0x00000001,

        /// <summary>スタートアップの継続を試みる。スタートアップに失敗でブートに失敗するとh、直前の正しい設定でスタートアップ</summary>
        Severe = 0x00000002,

        Critical = 0x00000003
        //本サービスの起動に失敗した場合（どのサービスが起動していなくてもシステムが起動できないようなISAMドライバなどの場合）、
        //スタートアップ設定を保存し、レジストリの状態に関わらずスタートアップの継続を試みる。
    }
}
