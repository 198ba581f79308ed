#!/bin/sh
# Example: opens a window titled "$1" under xvfb and prints UniversalPath's JSON for its handle.
# Build first: dotnet build 002_UniversalPath/src/UniversalPath/UniversalPath/UniversalPath.csproj
cd "$(dirname "$0")/src/UniversalPath/UniversalPath/bin/Debug/net48" &&
TITLE="${1:-report.docx - Word}" xvfb-run -a csharp -r:System.Windows.Forms -r:./UniversalPath.dll -e '
var f = new System.Windows.Forms.Form { Text = System.Environment.GetEnvironmentVariable("TITLE") }; f.Show(); System.Windows.Forms.Application.DoEvents();
System.Console.WriteLine(UniversalPath.UtilsCommon.GetProcessAndPopulateListFromHandle(f.Handle, System.Diagnostics.Process.GetCurrentProcess()));'
