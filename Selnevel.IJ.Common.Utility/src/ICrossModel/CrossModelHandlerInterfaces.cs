using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;

namespace Selnevel.IJ.Common.Utility.ICrossModel
{
    /// <summary>
    /// ALM処理をするオブジェクトのインターフェイス。
    /// </summary>
    public interface IAlmHandler
    {
        /// <summary>
        /// ALMを収集して送信する。
        /// </summary>
        void CollectAndSendAlm();

        /// <summary>
        /// setup側から呼び出して、送信用DLLのパスを設定する。
        /// </summary>
        void SetDllPath(string dllPath);

        /// <summary>
        /// Setup側から呼び出して、ALM送信設定をする。
        /// </summary>
        void SetIsAgreeSendALM(bool isAgreeSendALM);
    }

    /// <summary>
    /// A usage value that can tell whether its tag name belongs to ALM.
    /// </summary>
    public interface IAlmUsageInfo : IUsageInfo
    {
        bool IsAlmTagName();
    }

    /// <summary>
    /// App解析差分処理処理ハンドラ
    /// </summary>
    public interface IAppAnalyzeHandler
    {
        /// <summary>
        /// ロケールから国名のコードを取得する
        /// </summary>
        /// <returns>ロケールから国名のコード</returns>
        string GetUserLocaleCountryCode();

        /// <summary>
        /// Application解析同意フラグ更新する
        /// </summary>
        /// <param name="isAgree"></param>
        void SetAppAnalyzeAgreement(bool isAgree);

        /// <summary>
        /// イベント名を引数に情報収集、送信を行う
        /// </summary>
        /// <param name="eventName">イベント名</param>
        void CollectAndSendEvent(string eventName);

        /// <summary>
        /// イベント名とイベントパラメータを引数に情報収集、送信を行う
        /// </summary>
        /// <param name="eventName">イベント名</param>
        /// <param name="eventParamDictionary">イベントパラメータディクショナリ</param>
        void CollectAndSendEvent(string eventName, Dictionary<string, object> eventParamDictionary);

        /// <summary>
        /// 送信が完了しているか判断する
        /// </summary>
        /// <returns></returns>
        bool IsActive();
    }
}
