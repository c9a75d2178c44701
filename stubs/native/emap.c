/* Stand-in for emap.dll, the e-map window EMapCtrl.cs declares: it accepts every call and shows
   nothing. The int functions answer 0 (no error). */
int CreateEMap(void *hWnd, const void *strPath) { (void)hWnd; (void)strPath; return 0; }
int VideoData(int codecid, unsigned int width, unsigned int height, const unsigned char *pData, int nSize)
{
    (void)codecid; (void)width; (void)height; (void)pData; (void)nSize;
    return 0;
}
int DestroyEMap(void) { return 0; }
void SetCameraEvent(int nEventType, const void *lpServerName, int nChannel, int nStatus)
{
    (void)nEventType; (void)lpServerName; (void)nChannel; (void)nStatus;
}
void ShowEMap(int bShow) { (void)bShow; }
void LoadDeviceInfo(void) {}
void MoveDlg(void) {}
void SetAuthority(int bAuth) { (void)bAuth; }
