for (i = 0; i < count; i++)
{
}
