/* Stand-in for the three user32 functions Program.cs and Popup.cs declare: there are no other
   top-level windows to find, so FindWindow finds none and the other two do nothing. */
void *FindWindow(const char *lpClassName, const char *lpWindowName)
{
    (void)lpClassName; (void)lpWindowName;
    return 0;
}
int ShowWindow(void *hWnd, int nCmdShow) { (void)hWnd; (void)nCmdShow; return 0; }
int SetForegroundWindow(void *hWnd) { (void)hWnd; return 0; }
