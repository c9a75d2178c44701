using System;

namespace NVRClient
{
    /// <summary>
    /// Event data for one network message passed to the interface; unset fields stay zero or null.
    /// </summary>
    class NetFSEventArgs : EventArgs
    {
        public int type = 0;         // 종류 
        public int size = 0;         // 크기
        public int nResult = 0;      // 명령 처리 결과 ( NET_ERR_SUCCUSS (성공) 및 NET_ERR_FAIL (실패) )
        public string strCamera = null; // 카메라 이름
        public string data = null;      // 데이터
        public int iSockIdx = 0;     // 소켓 인덱스
        public int CompanyID = 0;    // RemotOffice CompanyID
    }
}
