/*
 * Stand-in for user32.dll (Windows), for InstallerCreateForm.OnCreateControl.
 * Mono's Windows Forms have no system menu: these calls only report success,
 * so that the window opens. No menu item is shown.
 */
#include <stdint.h>

intptr_t GetSystemMenu(intptr_t hWnd, int bRevert)
{
    (void)bRevert;
    return hWnd ? hWnd : 1;
}

int InsertMenuItem(intptr_t hMenu, unsigned int uItem, int fByPosition, void *lpmii)
{
    (void)hMenu; (void)uItem; (void)fByPosition; (void)lpmii;
    return 1;
}
