/* Stand-in for Windows' kernel32.dll off Windows (tests only): GetACP, the system ANSI code page, answers 1252 (Western European). */
unsigned int GetACP(void) { return 1252; }
