#include <stdio.h>

/* Prints a greeting. */
int main(void)
{
    printf("Hello, editor!\n");
    return 0;
}
