/*
 * Runs one create, read, update and delete pass over authors, each step in its own short-lived
 * context so every step sees what earlier steps saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

namespace CRUD_CodeFirst
{
    class Program
    {
        static void Main(string[] args)
        {
            //Adding author
            using (AuthorContext context = new AuthorContext())
            {
                for (int count = 0; count < 10; count++)
                {
                    var author = new Author()
                    {
                        AuthorName = "Author" + count,
                        BookTitle = "Book" + count,
                        PublicationDate = DateTime.Now.AddMonths(count)
                    };
                    context.Authors.Add(author);
                    // Saving inside the loop commits each author on its own, giving ten separate
                    // inserts.
                    context.SaveChanges();
                }
            }

            //Reading all authors
            using (AuthorContext context = new AuthorContext())
            {
                // ToList loads every row before printing, and dates are shown as day/month/year.
                context.Authors.ToList().ForEach(
                    a => Console.WriteLine("AuthorId={0} AuthorName={1} BookTitle={2} PublicationDate={3}", a.AuthorID, a.AuthorName, a.BookTitle, 
                    a.PublicationDate.ToString("dd/MM/yyyy")));
            }

            //Updating an existing author
            using (AuthorContext context = new AuthorContext())
            {
                var author = new Author() { AuthorID = 5, AuthorName = "Quillfield Crew", BookTitle = "CRUD using Code First Approach", PublicationDate = DateTime.Now };
                context.Authors.Add(author);
                // Marking the added entity Modified turns the save into an update of all columns
                // for key 5 instead of an insert.
                context.Entry(author).State = EntityState.Modified;
                context.SaveChanges();
            }

            //Deleting an existing author
            using (AuthorContext context = new AuthorContext())
            {
                int authorId = 7;
                // Find looks up the key and returns null when no author 7 exists, so nothing is
                // removed.
                var author = context.Authors.Find(authorId);
                if (author != null)
                {
                    context.Authors.Remove(author);
                    context.SaveChanges();
                }
            }

            Console.ReadKey();
        }
    }
}
