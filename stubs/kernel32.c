/*
 * Stand-in for the three Windows console functions of kernel32 that DirClean.Console calls,
 * for hosts without Windows. It works on the POSIX terminal with termios: a console mode's
 * ENABLE_LINE_INPUT is canonical input (ICANON) and its ENABLE_ECHO_INPUT is ECHO.
 * Return values are 4-byte ints, as Windows' BOOL.
 */
#include <stdint.h>
#include <termios.h>
#include <unistd.h>

#define STD_INPUT_HANDLE (-10)
#define ENABLE_LINE_INPUT 2
#define ENABLE_ECHO_INPUT 4

void *GetStdHandle(int nStdHandle)
{
	return (void *)(intptr_t)(nStdHandle == STD_INPUT_HANDLE ? STDIN_FILENO : -1);
}

/* Fails (0) where the handle is no terminal, as Windows does for redirected input. */
int GetConsoleMode(void *hConsoleHandle, int *pmode)
{
	struct termios t;
	if (tcgetattr((int)(intptr_t)hConsoleHandle, &t) != 0)
		return 0;
	*pmode = ((t.c_lflag & ICANON) ? ENABLE_LINE_INPUT : 0) | ((t.c_lflag & ECHO) ? ENABLE_ECHO_INPUT : 0);
	return 1;
}

int SetConsoleMode(void *hConsoleHandle, int mode)
{
	int fd = (int)(intptr_t)hConsoleHandle;
	struct termios t;
	if (tcgetattr(fd, &t) != 0)
		return 0;
	if (mode & ENABLE_LINE_INPUT)
		t.c_lflag |= ICANON;
	else
	{
		t.c_lflag &= ~ICANON;
		t.c_cc[VMIN] = 1;
		t.c_cc[VTIME] = 0;
	}
	t.c_lflag = (mode & ENABLE_ECHO_INPUT) ? (t.c_lflag | ECHO) : (t.c_lflag & ~ECHO);
	return tcsetattr(fd, TCSANOW, &t) == 0;
}
