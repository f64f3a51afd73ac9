/* Stand-in for Windows' shell32 ShellExecute, which Mono does not have: it says on stdout what it was
   asked to do with which path and returns a value above 32, which ShellExecute returns on success. */
#include <stdio.h>

int ShellExecute(int hwnd, const char *operation, const char *file, const char *parameters,
	const char *directory, int showCommand)
{
	printf("ShellExecute: %s %s\n", operation ? operation : "open", file ? file : "");
	fflush(stdout);
	return 42;
}
