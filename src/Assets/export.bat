@echo off
rem Exports an old installation; ExportDialog sets every variable, each quoted.
cd /d %LEGACY_FOLDER%
xcopy %LEGACY_FOLDER_DOCS% %EXPORT_DESTINATION_DOCS% /E /I /Y
%CMD_TO_RUN% %CMD_ARGS% dumpdata > %EXPORT_TARGET_FILE%
