/*
 * Pages in fixed blocks of 100. A count of 37 marks the last page, a count of 0 or 100 does not,
 * and Skip advances by the count.
 */
namespace GalbeRio.Client
{
    public class ChatPagination
    {
        public bool IsLastPage;
        public int Skip;
        public int Limit
        {
            get
            {
                return 100;
            }
        }

        public void UpdatePagination(int newItemCount, int skipCount)
        {
            IsLastPage = newItemCount % Limit != 0;

            if (newItemCount == 0)
            {
                IsLastPage = true;
            }

            Skip = skipCount + newItemCount;
        }
    }
}
