/* Stand-in for shell32.dll's SHGetSetFolderCustomSettings: writes the folder's desktop.ini with the
   icon named by the call, as Windows does. Declared with CharSet.Auto, which Mono on Linux marshals
   as UTF-8 (char *), in the struct as well as for the path. */
#include <stdio.h>
#include <stdint.h>

typedef struct {
    uint32_t dwSize, dwMask;
    void *pvid;
    char *pszWebViewTemplate; uint32_t cchWebViewTemplate;
    char *pszWebViewTemplateVersion;
    char *pszInfoTip; uint32_t cchInfoTip;
    void *pclsid;
    uint32_t dwFlags;
    char *pszIconFile; uint32_t cchIconFile; int32_t iIconIndex;
    char *pszLogo; uint32_t cchLogo;
} SHFOLDERCUSTOMSETTINGS;

#define FCSM_ICONFILE 0x10
#define FCS_FORCEWRITE 0x2
#define S_OK 0u
#define E_FAIL 0x80004005u
#define E_INVALIDARG 0x80070057u

uint32_t SHGetSetFolderCustomSettings(SHFOLDERCUSTOMSETTINGS *pfcs, const char *pszPath, uint32_t dwReadWrite)
{
    if (!pfcs || !pszPath || !(dwReadWrite & FCS_FORCEWRITE)) return E_INVALIDARG;
    if (!(pfcs->dwMask & FCSM_ICONFILE)) return S_OK;
    char ini[4096];
    snprintf(ini, sizeof ini, "%s/desktop.ini", pszPath);
    if (!pfcs->pszIconFile || !*pfcs->pszIconFile) return remove(ini) == 0 ? S_OK : E_FAIL;
    FILE *f = fopen(ini, "w");
    if (!f) return E_FAIL;
    fprintf(f, "[.ShellClassInfo]\r\nIconResource=%s,%d\r\n", pfcs->pszIconFile, pfcs->iIconIndex);
    return fclose(f) == 0 ? S_OK : E_FAIL;
}
